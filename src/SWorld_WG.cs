/*
 * Builds a new world as a coroutine, yielding a frame after each stage so the loading screen can
 * show its percentage. The stages run in order: the mode's ground generation, a pass writing every
 * cell's content through SetContent, sun and 15 lighting passes, 42 water steps, 25 plant
 * simulation steps, then the mode's finish hook. ExportWorldToPNG separately dumps a map image
 * with one pixel per cell, in the editor only.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This singleton process the world generation
/// </summary>
public class SWorld_WG : SSingleton<SWorld_WG>
{
    public IEnumerator GenerateWorld()
    {
        SSingletonScreen<SScreenLoading>.Inst.Refresh(4, "GENERATION_START");
        yield return null;
        SGame.Mode.GenerateGround();
        SSingletonScreen<SScreenLoading>.Inst.Refresh(10, "GENERATION_START");
        yield return null;
        for (int i = 0; i < G.m_gs.x; ++i)
        {
            for (int j = 0; j < G.m_gs.y; ++j)
            {
                SSingleton<SWorld>.Inst.SetContent(i, j, SWorld.Grid[i, j].GetContent(), false);
            }
        }
        SSingletonScreen<SScreenLoading>.Inst.Refresh(11, "GENERATION_START");
        yield return null;
        SSingleton<SWorld>.Inst.UpdateLightSunValue();
        for (int i = 0; i < 15; i++)
        {
            SSingleton<SWorldDll>.Inst.ProcessLightingSquare(new int2(1, 1), new int2(G.m_gs.x - 1, G.m_gs.y - 1));
        }
        SSingletonScreen<SScreenLoading>.Inst.Refresh(14, "GENERATION_LIGHT");
        yield return null;

        for (int i = 0; i < 42; i++)
        {
            // With m_fastGeneration set, the loop skips even its yield, so this stage and the next
            // take no frames and add no simulated time.
            if (G.m_fastGeneration) continue;

            // The first 15 of the 42 steps rain. Every step adds 2 to the simulated time, which is
            // kept as a double in GVars and mirrored as a float in G.
            bool isRaining = i < 15;
            double dt = isRaining ? 2f : 2f;
            GVars.m_simuTimeD += dt;
            G.m_simuTime = (float)GVars.m_simuTimeD;
            SSingleton<SWorldDll>.Inst.ProcessWater(GVars.m_simuTimeD, dt, isRaining ? 2 : 0, 100, -1f);
            // Progress runs from 15 at i = 0 to 69 at i = 41, since 15 + 41 * 56 / 42 ≈ 69.7 is
            // truncated.
            SSingletonScreen<SScreenLoading>.Inst.Refresh((int)(15 + i * (71 - 15) / 42f), "GENERATION_WATER");
            yield return null;
        }
        for (int i = 0; i < 25; i++)
        {
            if (G.m_fastGeneration) continue;
            double dt = 3;
            GVars.m_simuTimeD += dt;
            G.m_simuTime = (float)GVars.m_simuTimeD;
            SSingleton<SWorldDll>.Inst.ProcessSimu(GVars.m_simuTimeD, dt, true);
            SSingleton<SWorldDll>.Inst.ProcessLightingSquare(new int2(1, 1), new int2(G.m_gs.x - 1, G.m_gs.y - 1));
            // The percentage moves from 72 to 96 over the 25 steps; each step adds 3 to simulated
            // time and relights the same square.
            SSingletonScreen<SScreenLoading>.Inst.Refresh(72 + i, "GENERATION_PLANTS");
            yield return null;
        }
        SGame.Mode.OnPresimulationFinished();
        SSingletonScreen<SScreenLoading>.Inst.Refresh(98, "GENERATION_FINAL");
        yield return null;
    }

    public void ExportWorldToPNG()
    {
        // Runs only in the editor; in other builds nothing is written.
        if (Application.isEditor)
        {
            Texture2D tex = new Texture2D(G.m_gs.x, G.m_gs.y, TextureFormat.RGB24, false);
            Color cBg = SMisc.GetColor(0xF4E3D2);
            Color cBgSurface = SMisc.GetColor(0x9B9B9B);

            for (int x = 0; x < G.m_gs.x; x++)
            {
                for (int y = 0; y < G.m_gs.y; y++)
                {
                    CItemCell item = SWorld.Grid[x, y].GetContent();
                    Color c = cBg;
                    // Colour priority per cell: content first, shown in the grass colour if the
                    // cell has grass. Next comes water above 0.3, drawn as lava or water. Then
                    // background surface grey, otherwise the background colour.
                    if (item != null)
                    {
                        if (SWorld.Grid[x, y].HasGrass())
                        {
                            c = SMisc.GetColor(0xFFFF6E);
                        }
                        else
                        {
                            c = item.m_mainColor;
                        }
                    }
                    else if (SWorld.Grid[x, y].m_water > 0.3f)
                    {
                        c = SWorld.Grid[x, y].IsLava() ? GColors.m_colorLava : GColors.m_colorWater;
                    }
                    else if(SWorld.Grid[x, y].HasBgSurface())
                    {
                        c = cBgSurface;
                    }
                    // Unity texture coordinates start at the bottom left, so grid row y = 0
                    // becomes the bottom row of the image.
                    tex.SetPixel(x, y, c);
                }
            }

            tex.Apply();

            byte[] bytes = tex.EncodeToPNG();
            Object.Destroy(tex);
            // Written as SavedScreen.png one folder above Application.dataPath, replacing any
            // earlier file.
            System.IO.File.WriteAllBytes(Application.dataPath + "/../SavedScreen.png", bytes);
        }
    }
}
