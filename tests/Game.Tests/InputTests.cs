/*
 * These tests drive keys and pad buttons with Input.SetKey and Input.SetAxis, advance the game one
 * frame at a time with Engine.Frame, and read the result through sysInput's Trg and Rep queries or
 * through a sysInputPad of their own. Each test releases what it pressed before it ends. The
 * keymap test puts the default keyboard map back and saves it again, so later tests in the shared
 * "Game" collection start from the same bindings.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class InputTests
{
	/// <summary>
	/// Asking for the collection fixture gives this class the shared game instance that the other
	/// "Game" collection classes use.
	/// </summary>
	public InputTests(GameFixture fx) { GameFixture.Quiet(); }

	[Fact]
	public void DefaultKeymapDrivesTriggerAndRepeatTiming()
	{
		var trg = new List<int>();
		var rep = new List<int>();
		Input.SetKey(KeyCode.DownArrow, true);
		// Down is held for 45 frames and both queries are sampled every frame, so each list
		// records the frame numbers on which that query fired.
		for (int frame = 0; frame < 45; frame++)
		{
			Engine.Frame();
			if (sysInput.Trg(GameKey.Down)) trg.Add(frame);
			if (sysInput.Rep(GameKey.Down)) rep.Add(frame);
		}
		Input.SetKey(KeyCode.DownArrow, false);
		// One frame after the release lets the check below see that the repeat has stopped.
		Engine.Frame();
		// a trigger on the first frame; repeats then, past 0.4 s, and every 0.1 s (as the frame times add up)
		Assert.Equal(new[] { 0 }, trg);
		// Frame 0 counts as a repeat as well as a trigger, then the repeats come 7 frames apart.
		// These numbers depend on the frame timing and the repeat times, and move if either
		// changes.
		Assert.Equal(new[] { 0, 23, 30, 37, 44 }, rep);
		Assert.False(sysInput.Rep(GameKey.Down));
		// the keypad's Enter and the pad's button stand for Return too
		GameFixture.Press(KeyCode.KeypadEnter);
		// The pad button is held on the same frame that KeypadEnter is pressed.
		Input.SetKey(KeyCode.Joystick1Button2, true);
		Engine.Frame();
		Assert.True(sysInput.Trg(GameKey.Enter));
		Input.SetKey(KeyCode.Joystick1Button2, false);
		// The button is released and a frame is run so it is not left held for the next test.
		Engine.Frame();
	}

	[Fact]
	public void FixedButtonSlotsFollowThePadsButtonsAndDpad()
	{
		// A pad built for index 0 reads Joystick1 buttons and the dpad1 axes, with its own repeat
		// times.
		var pad = new sysInputPad();
		pad.init(0);
		pad.setRepeatTime(0.4f, 0.1f);
		// S_ENTER is button 0, BTN_ENTER button 6 (ICON in the default confirm mode), the dpad an axis
		Input.SetKey(KeyCode.Joystick1Button0, true);
		Input.SetKey(KeyCode.Joystick1Button6, true);
		// A vertical axis of -1 reads as DOWN and not as UP.
		Input.SetAxis("dpad1_vertical", -1f);
		pad.update();
		Assert.True(pad.Trg(sysInput.ButtonType.S_ENTER));
		Assert.True(pad.Trg(sysInput.ButtonType.ICON));
		Assert.False(pad.Now(sysInput.ButtonType.GAMBLE));
		Assert.True(pad.Now(sysInput.ButtonType.DOWN));
		Assert.False(pad.Now(sysInput.ButtonType.UP));
		// On the second update the button is still down, so Trg turns false while Now stays true.
		pad.update();
		Assert.False(pad.Trg(sysInput.ButtonType.S_ENTER));
		Assert.True(pad.Now(sysInput.ButtonType.S_ENTER));
		Input.SetKey(KeyCode.Joystick1Button0, false);
		Input.SetKey(KeyCode.Joystick1Button6, false);
		Input.SetAxis("dpad1_vertical", 0f);
		pad.update();
		Assert.False(pad.Now(sysInput.ButtonType.S_ENTER));
	}

	[Fact]
	public void TheKeyMapSurvivesASystemSaveAndLoad()
	{
		// Enter is remapped to Space in slot 0 and saved. The map is then reset and loaded again,
		// so a Space trigger can only come from the saved map.
		sysInput.SetKeymapKbd(GameKey.Enter, KeyCode.Space, 0);
		uiSaveLoad.SystemSave();
		GameFixture.RunUntil(() => !uiSaveLoad.isRun());
		GameKey.setDefaultKeyboard();
		uiSaveLoad.SystemLoad();
		GameFixture.RunUntil(() => !uiSaveLoad.isRun());
		Input.SetKey(KeyCode.Space, true);
		Engine.Frame();
		Assert.True(sysInput.Trg(GameKey.Enter));
		Input.SetKey(KeyCode.Space, false);
		// The default map is written back to the system save so that Space-as-Enter does not leak
		// into other tests.
		GameKey.setDefaultKeyboard();
		uiSaveLoad.SystemSave();
		GameFixture.RunUntil(() => !uiSaveLoad.isRun());
	}
}
