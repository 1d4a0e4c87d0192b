using UnityEngine;
using Xunit;

namespace GameTests
{
	[Collection("1 Start")]
	public class StartTests
	{
		[Fact]
		public void LauncherPlayOpensHome()
		{
			Game.Start();
			Game.ToHome();
			Assert.True(SScreenHome.Inst.IsActive(true));
		}
	}
}
