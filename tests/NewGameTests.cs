using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
	[Collection("3 Game")]
	public class NewGameTests
	{
		[Fact]
		public void NewGameFromHomeStartsPlaying()
		{
			Game.ToHome();
			GVars.m_difficulty = (int)GPlayerParam.Difficulty.Easy;
			Game.Click(SScreenHome.Inst.m_btNew);
			Game.WaitFor(() => SScreenChooseDifficulty.Inst.IsActive(true));
			Game.Click(SScreenChooseDifficulty.Inst.m_btNormal);
			Assert.Equal((int)GPlayerParam.Difficulty.Normal, GVars.m_difficulty);

			// The loading screen shows each step while the world is generated.
			var steps = new HashSet<string>();
			Game.WaitFor(() =>
			{
				if (SScreenLoading.Inst.IsActive(false))
					steps.Add(SScreenLoading.Inst.m_txtLoading.m_str.Str);
				return SGame.Playing;
			}, 300);
			Assert.True(steps.Count > 10, string.Join(" / ", steps));
			Assert.False(SScreenLoading.Inst.IsActive(false) || SScreenHome.Inst.IsActive(false));

			// The ship and the player are placed by the mode, on the generated ground.
			int2 spawn = SGame.Mode.GetSpawnPos();
			Assert.Equal(spawn, G.m_player.PosCell);
			Assert.True(G.m_player.IsAlive());
			Assert.NotNull(SWorld.Grid[spawn.x, spawn.y - 1].GetContent());
			Assert.Equal(G.m_gs.x / 2 + 3, GVars.m_shipPos.x);
			foreach (CUDescBoss boss in GUnits.m_dicoUDescs.Values.OfType<CUDescBoss>())
				Assert.Contains(G.m_units, u => u != null && u.UDesc == boss && u.IsAlive());
			Assert.True(SScreenInventory.Inst.IsActive(false) && SScreenCrafting.Inst.IsActive(false) && SScreenHud.Inst.IsActive(false)
				&& SScreenHudWorld.Inst.IsActive(false) && SScreenMessages.Inst.IsActive(false));

			// The intro shows its messages over the black, with the camera on the player.
			// (Messages last in real time, and frames here run slower than real time.)
			Game.WaitFor(() => Jobs.Messages().Contains(SLoc.GetText("MESSAGE_INTRO1")));
			Game.WaitFor(() => Jobs.Messages().Contains(SLoc.GetText("MESSAGE_INTRO2")));
			Assert.True(SGame.Cinematic);
			Assert.True(((Vector2)G.m_cameraWorld.transform.position - G.m_player.Pos).magnitude < 0.6f);
			Game.Press(KeyCode.Escape);
			Game.WaitFor(() => !SGame.Cinematic);
			Assert.False(SScreenPause.Inst.IsActive(false));
			Game.AssertNoException();
		}
	}
}
