/*
 * Drives the menu scene through GameRunner console commands (key presses, axes, clicks, mouse
 * drags, holds and frame waits) and checks the resulting carousel slot, rotation, sound effect and
 * message text. The other tests cover a message typing out in full, confirming and backing out of
 * a slot, and rebinding the speed-up key in the key config window, after which the new key opens
 * that window.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The menu carousel and the key config window, driven through the console.</summary>
	public class MenuTests
	{
		static MenuModeSelect Mode { get { return cGameMgr.Instance.mMenuSceneMgr.mMenuMode; } }

		/// <summary>
		/// Clears the last one-shot first, so the SE001 check proves that these commands played it;
		/// several commands can be joined with ';', and the 40-frame wait lets the turn finish.
		/// </summary>
		static void Step(GameRunner g, string command, int expectSlot, string expectMsg)
		{
			cGameMgr.Instance.SoundMgr.SE_Player.lastOneShot = null;
			foreach (string c in command.Split(';')) g.Execute(c);
			g.Execute("wait 40");
			Assert.Equal(expectSlot, Mode.ModeSelCur);
			Assert.Equal("SE001", cGameMgr.Instance.SoundMgr.SE_Player.lastOneShot);
			Assert.Contains(expectMsg, cGameMgr.Instance.mMsgWnd.MsgText.text);
		}

		[Fact]
		public void CarouselTurnsByKeysPadButtonsAndDragAndSkipsHiddenSlots()
		{
			GameRunner g = TestGame.Menu(out _);
			Step(g, "press LeftArrow", 3, "ミュージアムモードです");
			// Slot 3 leaves the y euler angle at 270, so subtracting 360 gives −90.
			Assert.Equal(-90f, Mode.Rot.transform.localEulerAngles.y - 360f, 2);
			Step(g, "press RightArrow", 0, "体験版を遊びます");
			Assert.Equal(0f, Mode.Rot.transform.localEulerAngles.y, 2);
			// Each axis is held away from 0 for two frames and then set back to 0 before the
			// check.
			Step(g, "axis DPad_XAxis_1 1;wait 2;axis DPad_XAxis_1 0", 5, "終了します");
			Step(g, "axis L_XAxis_1 -1;wait 2;axis L_XAxis_1 0", 0, "体験版を遊びます");
			Step(g, "click MenuScene(Clone)/UI/LeftBtn", 3, "ミュージアムモードです");
			Step(g, "click MenuScene(Clone)/UI/RightBtn", 0, "体験版を遊びます");
			// A drag from the screen centre 260 px to the left ends on slot 3; the drag 240 px to
			// the right returns to slot 0.
			Step(g, "mouse 960 540;hold Mouse0;wait 2;mouse 700 540;wait 2;release Mouse0", 3, "ミュージアムモードです");
			Step(g, "mouse 960 540;hold Mouse0;wait 2;mouse 1200 540;wait 2;release Mouse0", 0, "体験版を遊びます");
		}

		// The window types these out to the end: a '[' near the end with no ']' after it, and a
		// text that starts with a tag.
		[Theory]
		[InlineData("注意[", "注意[")]
		[InlineData("<WAIT001>注意", "注意")]
		public void MessageTypesOutWhole(string msg, string shown)
		{
			// The captured log is searched afterwards so that any exception thrown while typing
			// fails the test.
			GameRunner g = TestGame.Menu(out StringWriter log);
			MsgWnd w = cGameMgr.Instance.mMsgWnd;
			w.SetMsg(msg);
			TestGame.Until(g, () => w.IsEnd(), 120, "typed out");
			Assert.Equal(shown, w.MsgText.text);
			Assert.DoesNotContain("Exception", log.ToString());
		}

		[Fact]
		public void ConfirmWithSpeedUpKeyAndBackWithEscape()
		{
			GameRunner g = TestGame.Menu(out _);
			g.Execute("press LeftArrow");
			g.Execute("wait 30");
			// Joystick1Button0 confirms slot 3 and plays SE002; Escape then sets mMode to −1, and
			// the carousel takes LeftArrow again.
			g.Execute("press Joystick1Button0");
			Assert.Equal("SE002", cGameMgr.Instance.SoundMgr.SE_Player.lastOneShot);
			g.Execute("wait 30");
			g.Execute("press Escape");
			Assert.Equal(-1, Mode.mMode);
			g.Execute("wait 30");
			g.Execute("press LeftArrow");
			g.Execute("wait 30");
			Assert.Equal(3, Mode.ModeSelCur);
		}

		[Fact]
		public void KeyConfigRebindsSpeedUpAndTheNewKeyConfirms()
		{
			GameRunner g = TestGame.Menu(out _);
			g.Execute("press LeftArrow");
			g.Execute("wait 30");
			g.Execute("press LeftArrow");
			g.Execute("wait 30");
			// Two left turns and Return open the key config window.
			g.Execute("press Return");
			KeyConfigUI kc = cGameMgr.Instance.mKeyConfigUI;
			Assert.True(kc.gameObject.activeSelf);
			g.Execute("wait 10");
			// Ten frames in, the tree's scale is still between 0.1 and 1.19; 40 frames more settle
			// it at 1.
			Assert.InRange(kc.Tree.localScale.x, 0.1f, 1.19f);
			g.Execute("wait 40");
			Assert.Equal(1f, kc.Tree.localScale.x, 3);

			g.Execute("click GameMgr/UIRoot/SceneUITree/KeyConfig(Clone)/Tree/SpeedBtn");
			Assert.True(kc.InputTree.activeSelf);
			// While InputTree is shown, holding a button for two frames binds it to SpeedUp in
			// mKeyData[0] and updates the label.
			g.Execute("hold Joystick1Button2");
			g.Execute("wait 2");
			g.Execute("release Joystick1Button2");
			Assert.Equal(KeyCode.Joystick1Button2, cGameMgr.Instance.mKeyData[0].SpeedUp);
			Assert.Equal("Joystick1Button2", kc.SpeedText.text);

			g.Execute("click GameMgr/UIRoot/SceneUITree/KeyConfig(Clone)/Tree/OKBtn");
			g.Execute("wait 60");
			Assert.False(kc.gameObject.activeSelf);
			Assert.Equal(0, Mode.mMode);

			// The old confirm button no longer reopens the window, but the newly bound
			// Joystick1Button2 does, which shows that the rebinding took effect.
			g.Execute("press Joystick1Button0");
			g.Execute("wait 10");
			Assert.False(kc.gameObject.activeSelf);
			g.Execute("press Joystick1Button2");
			Assert.True(kc.gameObject.activeSelf);
		}
	}
}
