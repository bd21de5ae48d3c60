/*
 * Tests the book ring and train select menus behind the trial gate, driving them through a
 * GameRunner's console commands and asserting on live scene state. The three properties read the
 * menu manager, the sound-effect player and the message text from the game manager singleton on
 * each access. Turn runs one or more commands, waits for the ring to settle, then checks the
 * chosen book, the ring's angle and the turn sound. MouseOn converts an icon's world position to
 * screen pixels so that the mouse command can hover it.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Behind the trial gate: the book ring and the train select, driven through the console.</summary>
	public class TrialGateMenuTests
	{
		static MenuSceneMgr Menu { get { return cGameMgr.Instance.mMenuSceneMgr; } }
		static AudioSource SE { get { return cGameMgr.Instance.SoundMgr.SE_Player; } }
		static string Msg { get { return cGameMgr.Instance.mMsgWnd.MsgText.text; } }

		static void Turn(GameRunner g, string command, int expectBook, float expectAngle)
		{
			// Cleared first so the later check proves this turn played SE001 and not some earlier
			// sound.
			SE.lastOneShot = null;
			// A command may hold several console commands separated by ';', run in order.
			foreach (string c in command.Split(';')) g.Execute(c);
			g.Execute("wait 40");
			Assert.Equal(expectBook, Menu.mBookSelect.ModeSelCur);
			// DeltaAngle wraps angles, so an expected -60 matches a local y reported as 300;
			// checked to one decimal place.
			Assert.Equal(0f, Mathf.DeltaAngle(expectAngle, Menu.mBookSelect.Rot.transform.localEulerAngles.y), 1);
			Assert.Equal("SE001", SE.lastOneShot);
		}

		/// <summary>Moves the mouse onto a train icon, through the menu's 3D camera.</summary>
		static void MouseOn(GameRunner g, IconRot icon)
		{
			// Projected through the menu's main camera, then rounded to whole pixels for the mouse
			// command.
			Vector3 p = cGameMgr.Instance.mMainCamera.ThisCam.WorldToScreenPoint(icon.mBox.transform.position);
			g.Execute("mouse " + Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y));
			g.Execute("wait 2");
		}

		[Fact]
		public void BookRingTurnsShowsOpenTitlesRefusesLockedBookAndEscapeGoesBack()
		{
			GameRunner g = TestGame.Gate(TestGame.Menu(out _));
			BookSelect books = Menu.mBookSelect;
			Assert.Equal(6, books.BookIconList.Count);
			Assert.Equal("[ff0000]VS[-] 覆面阪急", Msg);
			Turn(g, "press LeftArrow", 1, -60f);
			Assert.Equal("？？？？", Msg);
			// Pushing the D-pad axis left for two frames turns the ring one step, like LeftArrow:
			// book 2 at -120 degrees.
			Turn(g, "axis DPad_XAxis_1 -1;wait 2;axis DPad_XAxis_1 0", 2, -120f);
			Turn(g, "click MenuScene(Clone)/UI/RightBtn", 1, -60f);

			// Confirming the locked book 1 plays SE002, keeps mode 1 and opens no train select.
			g.Execute("press Joystick1Button0");
			Assert.Equal("SE002", SE.lastOneShot);
			g.Execute("wait 20");
			Assert.Equal(1, books.mode);
			Assert.False(Menu.mTrainSelect.IsActive);
			Assert.False(Menu.IsEnd);
			Assert.Equal("？？？？", Msg);

			Turn(g, "press RightArrow", 0, 0f);
			Assert.Equal("[ff0000]VS[-] 覆面阪急", Msg);
			g.Execute("press Escape");
			Assert.Equal("SE002", SE.lastOneShot);
			g.Execute("wait 40");
			Assert.False(books.IsActive);
			Assert.Equal(0f, books.BookIconList[0].ScaleObject[0].transform.localScale.x);
			Assert.Equal(0, Menu.mMenuMode.mMode);
			g.Execute("press LeftArrow");
			g.Execute("wait 40");
			Assert.Equal(3, Menu.mMenuMode.ModeSelCur);
		}

		[Fact]
		public void OpenBookShowsTrainGridMouseSelects1PAndVerticalDragGoesBack()
		{
			GameRunner g = TestGame.Gate(TestGame.Menu(out _));
			TrainSelect trains = Menu.mTrainSelect;
			Assert.Equal(31, trains.IconList.Count);
			MouseOn(g, trains.IconList[2]);
			// Before the book opens, hovering an icon does not select it.
			Assert.False(trains.IconList[2].Select1P);

			g.Execute("mouse 960 200");
			g.Execute("press Return");
			Assert.Equal("SE003", SE.lastOneShot);
			g.Execute("wait 70");
			Assert.True(trains.IsActive);
			Assert.Equal(2, Menu.mBookSelect.mode);
			Assert.False(cGameMgr.Instance.mMsgWnd.gameObject.activeSelf);
			Assert.Equal(1f, trains.IconList[2].Img[0].transform.localScale.x, 3);
			Assert.True(trains.IconList[0].Select1P);
			Assert.True(trains.IconList[1].Select2P);
			Assert.True(trains.TrainSelectList[0].TrainList[0].gameObject.activeSelf);
			Assert.True(trains.TrainSelectList[1].TrainList[1].gameObject.activeSelf);
			Assert.Equal(8f, trains.TrainPos[0].localPosition.z, 3);
			// Show2P is called directly, swapping the 2P preview from row 1 to row 3 without
			// input.
			trains.Show2P(3);
			Assert.True(trains.TrainSelectList[1].TrainList[3].gameObject.activeSelf && !trains.TrainSelectList[1].TrainList[1].gameObject.activeSelf);

			SE.lastOneShot = null;
			MouseOn(g, trains.IconList[2]);
			Assert.Equal(2, trains.RayHitIndex);
			Assert.True(trains.IconList[2].Select1P);
			Assert.False(trains.IconList[0].Select1P);
			Assert.Equal("SE001", SE.lastOneShot);
			Assert.True(trains.TrainSelectList[0].TrainList[2].gameObject.activeSelf);
			Assert.False(trains.TrainSelectList[0].TrainList[0].gameObject.activeSelf);

			// Dragging the held mouse from y 300 to y 150 closes the grid and returns to book mode
			// 1.
			foreach (string c in "mouse 960 300;hold Mouse0;wait 2;mouse 960 150;wait 2;release Mouse0;wait 40".Split(';')) g.Execute(c);
			Assert.False(trains.IsActive);
			Assert.Equal(0f, trains.IconList[2].Img[0].transform.localScale.x, 3);
			Assert.Equal(-14f, trains.TrainPos[0].localPosition.z, 3);
			Assert.Equal(1, Menu.mBookSelect.mode);
			Assert.Equal("[ff0000]VS[-] 覆面阪急", Msg);

			// The book again: row 0's preview alone, the one under the mouse before is hidden.
			g.Execute("mouse 960 200");
			g.Execute("press Return");
			g.Execute("wait 70");
			Assert.True(trains.TrainSelectList[0].TrainList[0].gameObject.activeSelf);
			Assert.False(trains.TrainSelectList[0].TrainList[2].gameObject.activeSelf);
		}
	}
}
