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
			Game.Playing();
			Assert.True(SGame.Playing);
			Assert.NotNull(G.m_player);
			Game.StepFor(2);
			Game.AssertNoException();
		}
	}
}
