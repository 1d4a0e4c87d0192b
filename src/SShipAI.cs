/*
 * Drives the ship's talking AI: at init it groups localisation keys of the form AI_<number>_...
 * into numbered steps, and each simulation tick it may show one sentence of the current or next
 * step. The step reached is stored in GVars.m_shipAiStepId, and the step advances only when
 * CheckCondition allows it. A sentence is shown when the player uses the item at the ship
 * position, or on a timer while the player is within 8 cells of the ship in daytime. When the next
 * step is not allowed, the current step's lines repeat.
 */
using System.Collections.Generic;
using UnityEngine;



public class SShipAI : SSingleton<SShipAI>
{
    /// <summary>
    /// Display time of the last sentence, reused as the base wait before the timer speaks again.
    /// </summary>
    private float                                   m_stepSentenceDuration;
    private List<CStep>                             m_steps = new List<CStep>();
    /// <summary>
    /// Starting at the smallest float makes the first timed check pass as soon as the player is
    /// near in daytime; Reset restarts the wait from the current time.
    /// </summary>
    private float                                   m_stepStartTime = float.MinValue;
    /// <summary>
    /// One counter shared by all steps, incremented before each sentence and taken modulo the
    /// step's sentence count.
    /// </summary>
    private int                                     m_stepSentence = -1;


    // PUBLIC METHODS
    public void Reset()
    {
        m_stepStartTime = G.m_simuTime;
    }


    // INHERITED METHODS
    protected override void OnInit()
    {
        Dictionary<string, SLoc.Sentence>           localisationAll = SSingleton<SLoc>.Inst.GetDico();

        foreach (KeyValuePair<string, SLoc.Sentence> pair in localisationAll)
        {
            string                                          key = pair.Key;

            if (key.StartsWith("AI_"))
            {
                int                                             stepId;
                string[]                                        splitted = key.Split('_');
                // For a key AI_2000_hello the second part, 2000, is the step id; AI_ keys whose
                // second part is not a number are logged and skipped.
                bool                                            success = int.TryParse(splitted[1], out stepId);

                if (success == false)
                {
                    Debug.LogError("Error in AI ship localisation line " + pair.Key + " [" + pair.Value + "]\n");
                }
                else
                {
                    // Keys with the same number collect in one step, in the order the localisation
                    // dictionary enumerates them.
                    CStep                                           step = m_steps.Find(x => x.m_stepId == stepId);

                    if (step == null)
                        m_steps.Add(step = new CStep(stepId));
                    step.m_sentencesId.Add(key);
                }
            }
        }
    }


    protected override void OnUpdateSimu()
    {
        CStep                                       stepCurrent = null;
        CStep                                       stepNext = null;

        for (int i = 0;  i < m_steps.Count;  i++)
        {
            if (m_steps[i].m_stepId == GVars.m_shipAiStepId)
            {
                stepCurrent = m_steps[i];
            }

            // stepNext is the first step in list order with a higher id, and the list keeps the
            // order in which OnInit first met each step.
            if (m_steps[i].m_stepId > GVars.m_shipAiStepId)
            {
                stepNext = m_steps[i];
                break;
            }
        }

        bool                                        conditionNext;

        conditionNext = CheckCondition(stepNext);
        // Using the item at the ship advances when allowed, otherwise it repeats the current step.
        if (SInputs.use.IsKeyDown() && SSingleton<SItems>.Inst.GetCloseActivableItemPos() == GVars.m_shipPos)
        {
            if (conditionNext)
            {
                ChangeStep(stepNext);
            }
            else
            {  
                ChangeStep(stepCurrent);
            }
        }

        if ((G.m_player.PosCell - GVars.m_shipPos).magnitude < 8 && !SGame.IsNight())
        {
            // Example: a 40-character sentence lasts 1.5 + 40 * 0.05 = 3.5 s, so the next line
            // comes 6.5 s after it started when advancing, or 8.5 s when repeating.
            if (conditionNext && G.m_simuTime > m_stepStartTime + m_stepSentenceDuration + 3f)
            {
                ChangeStep(stepNext);
            }
            else if (conditionNext == false && G.m_simuTime > m_stepStartTime + m_stepSentenceDuration + 5f)
            {
                ChangeStep(stepCurrent);
            }
        }
    }


    private bool CheckCondition(CStep step)
    {
        if (step == null)
            return false;

        // Steps 1000 to 4000 are gated on nights survived and auto builder level; any other id is
        // always allowed.
        if (step.m_stepId == 1000)
        {
            return GVars.m_nbNightsSurvived >= 0;
        }
        if (step.m_stepId == 2000)
        {
            return GVars.m_autoBuilderLevelBuilt >= 2;
        }
        if (step.m_stepId == 3000)
        {
            return GVars.m_autoBuilderLevelBuilt >= 3;
        }
        if (step.m_stepId == 4000)
        {
            return GVars.m_autoBuilderLevelBuilt >= 4;
        }
        return true;
    }

    private void ChangeStep(CStep step)
    {
        m_stepSentence++;
        // Example: when the counter reaches 4 and the step has three sentences, index 1 is shown.
        int                                         sentenceId = m_stepSentence % step.m_sentencesId.Count;
        
        m_stepSentenceDuration = 1.5f + SLoc.GetText(step.m_sentencesId[sentenceId]).Length * 0.05f;
        GVars.m_shipAiStepId = step.m_stepId;
        m_stepStartTime = G.m_simuTime;
        SSingletonScreen<SScreenHudWorld>.Inst.ShowShipMessage(step.m_sentencesId[sentenceId], m_stepSentenceDuration);
    }


    // INTERNAL CLASSES
    private class CStep
    {
        public int                                      m_stepId;
        public List<string>                             m_sentencesId = new List<string>();

        public CStep(int id)
        {
            m_stepId = id;
        }
    }
}
