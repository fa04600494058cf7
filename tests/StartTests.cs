/*
 * Runs the whole program on a scripted console session of one tap and then quit, and checks the
 * main menu and the first-run popup in the screens it prints.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	// The start on a short command script: the main menu's buttons and the first-run popup, which OK closes.
	[Fact]
	public void StartShowsTheMainMenuAndOkClosesTheFirstRunPopup()
	{
		// The real console streams are kept and put back in finally, so a failing run still leaves
		// later tests with working console input and output.
		TextWriter stdout = Console.Out;
		TextReader stdin = Console.In;
		StringWriter output = new StringWriter();
		try
		{
			Console.SetOut(output);
			Console.SetIn(new StringReader("tap 320 538\nquit\n"));
			Program.Main(new string[0]);
		}
		finally
		{
			Console.SetOut(stdout);
			Console.SetIn(stdin);
		}
		// Splitting on the screen marker gives one screen before the tap and one after it.
		string[] screens = output.ToString().Split("--- screen ---", StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal(2, screens.Length);
		foreach (string button in new[] { "Button_Online", "Button_Classic", "Button_Arcade", "Button_Pnp", "Button_HiScores", "Xsell_moreGames_VarB" })
			Assert.Contains("\"" + button + "\"", screens[0]);
		Assert.Contains("Try Classic mode!", screens[0]);
		Assert.DoesNotContain("Try Classic mode!", screens[1]);
		Assert.Contains("\"Button_Classic\"", screens[1]);
	}
}
