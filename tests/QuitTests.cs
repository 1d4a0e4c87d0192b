/*
 * Checks that the home Quit button asks the engine loop to stop and closes the simulation; console
 * output is captured for the click and always restored in finally.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace GameTests
{
	[Collection("9 Quit")]
	public class QuitTests
	{
		[Fact]
		public void HomeQuitEndsLoopAndClosesSimulation()
		{
			Game.ToHome();
			StringWriter log = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(log);
			try
			{
				Game.Click(SScreenHome.Inst.m_btQuit);
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.True(EngineLoop.QuitRequested);
			Assert.Contains("World simulation closed", log.ToString());
			EngineLoop.Run();
		}
	}
}
