using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class InputTests
{
	public InputTests(GameFixture fx) { GameFixture.Quiet(); }

	[Fact]
	public void DefaultKeymapDrivesTriggerAndRepeatTiming()
	{
		var trg = new List<int>();
		var rep = new List<int>();
		Input.SetKey(KeyCode.DownArrow, true);
		for (int frame = 0; frame < 45; frame++)
		{
			Engine.Frame();
			if (sysInput.Trg(GameKey.Down)) trg.Add(frame);
			if (sysInput.Rep(GameKey.Down)) rep.Add(frame);
		}
		Input.SetKey(KeyCode.DownArrow, false);
		Engine.Frame();
		// a trigger on the first frame; repeats then, past 0.4 s, and every 0.1 s (as the frame times add up)
		Assert.Equal(new[] { 0 }, trg);
		Assert.Equal(new[] { 0, 23, 30, 37, 44 }, rep);
		Assert.False(sysInput.Rep(GameKey.Down));
		// the keypad's Enter and the pad's button stand for Return too
		GameFixture.Press(KeyCode.KeypadEnter);
		Input.SetKey(KeyCode.Joystick1Button2, true);
		Engine.Frame();
		Assert.True(sysInput.Trg(GameKey.Enter));
		Input.SetKey(KeyCode.Joystick1Button2, false);
		Engine.Frame();
	}

	[Fact]
	public void TheKeyMapSurvivesASystemSaveAndLoad()
	{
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
		GameKey.setDefaultKeyboard();
		uiSaveLoad.SystemSave();
		GameFixture.RunUntil(() => !uiSaveLoad.isRun());
	}
}
