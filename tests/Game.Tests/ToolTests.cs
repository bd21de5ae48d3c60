using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The developers' inspector buttons and toggles, pressed through the console's `button` (or set
	/// on the component as the inspector sets a field) on a running game.
	/// </summary>
	public class ToolTests
	{
		static cGameMgr Mgr { get { return cGameMgr.Instance; } }

		static GameRunner Race(out StringWriter log) { return TestGame.Race(out log); }

		/// <summary>The book ring's open book confirmed: the train grid with the 1P and 2P previews.</summary>
		static GameRunner TrainGrid()
		{
			GameRunner g = TestGame.Gate(TestGame.Menu(out _));
			g.Execute("mouse 960 200");
			g.Execute("press Return");
			g.Execute("wait 70");
			return g;
		}

		/// <summary>The hierarchy path of an object, as `button` takes it.</summary>
		static string PathOf(Component c)
		{
			string p = c.name;
			for (Transform t = c.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
			return p;
		}

		/// <summary>Presses a button of the component through the console, by the object's path (which
		/// must name that object and no other before it).</summary>
		static void Press(GameRunner g, Component c, string method)
		{
			Assert.Same(c.gameObject, GameRunner.Find(PathOf(c), true));
			g.Execute("button " + PathOf(c) + " " + method);
		}

		static TrainBody Car(int train, int car) { return Mgr.mTrainOrg[train].BodyList[car]; }

		// ---- stage and trains ----------------------------------------------------------------

		[Fact]
		public void RailMgrInit_ClearsModelsSceneryAndRailsAndLeavesEmptyHiddenBlocks()
		{
			GameRunner g = Race(out StringWriter log);
			RailMgr rails = Mgr.mRailMgr;
			List<Object> built = new List<Object>();
			built.AddRange(rails.RailList);
			built.AddRange(Mgr.mAmbMgr.AmbList);
			built.AddRange(Mgr.mMdlMgr.MdlList);
			Assert.Equal(10 + 3 + 6, built.Count);

			Press(g, rails, "__Init");
			g.Execute("wait 2");
			Assert.Contains("button RailMgr.__Init", log.ToString());
			Assert.All(built, o => Assert.True(o == null));
			Assert.Empty(rails.RailList);
			Assert.Empty(Mgr.mAmbMgr.AmbList);
			Assert.Empty(Mgr.mMdlMgr.MdlList);
			Assert.Equal(0, Mgr.mMdlMgr.MdlTree.childCount);
			Assert.Equal(100, rails.BlockList.Count);
			for (int i = 0; i < rails.BlockList.Count; i++)
			{
				Assert.Equal("Block" + i.ToString("D2"), rails.BlockList[i].name);
				Assert.Same(rails.BlockTree, rails.BlockList[i].transform.parent);
				Assert.False(rails.BlockList[i].activeSelf);
				Assert.Equal(0, rails.BlockList[i].transform.childCount);
			}
			Assert.Equal(100, rails.BlockTree.childCount);
			// The trains are left standing on rails that are gone, as the game says every frame.
			Assert.True(Car(0, 0).pTrack(0).FrontWheel.NowRail == null);
			Assert.Contains("H2000_Body0pTrack (0).FrontWheel.NowRail Null!!", log.ToString());
		}

		[Fact]
		public void TrainOrgSetDir_FlipsEveryCarBogieAndWheelAndBack()
		{
			GameRunner g = Race(out _);
			TrainOrg t = Mgr.mTrainOrg[0];
			foreach (int dir in new[] { -1, 1 })
			{
				Press(g, t, "_setdir");
				g.Execute("wait 1");
				Assert.Equal(dir, t.Dir);
				foreach (TrainBody b in t.BodyList)
				{
					Assert.Equal(dir, b.Dir);
					for (int k = 0; k < b.m_Track.Length; k++)
					{
						Assert.Equal(dir, b.pTrack(k).Dir);
						Assert.Equal(dir, b.pTrack(k).FrontWheel.Dir);
						Assert.Equal(dir, b.pTrack(k).FrontWheel.PrevWheel.Dir);
					}
				}
			}
			Assert.Equal(1, Mgr.mTrainOrg[1].Dir);
		}

		// The rear TQ300 car is set up turned: model turned round, bridge plate off, brake joint
		// moved to FJOffset and the car ahead's back links crossed onto its back parts. Init
		// (再設定) sets that up again after a developer has changed it.
		[Fact]
		public void TQ300BodyInit_SetsTheTurnedRearCarUpAgain()
		{
			GameRunner g = Race(out _);
			TQ300Body front = (TQ300Body)Car(1, 0).mTrainBodyData, rear = (TQ300Body)Car(1, 1).mTrainBodyData;
			rear.transform.localRotation = Quaternion.identity;
			rear.Bridgh_Obj.SetActive(true);
			Car(1, 1).FJ.transform.localPosition = Vector3.zero;
			front.BackHolo.TargetHolo = front.BackL_Hose.TargetHolo = front.BackR_Hose.TargetHolo = null;

			Press(g, rear, "Init");
			g.Execute("wait 1");
			Assert.Equal(180f, rear.transform.localEulerAngles.y, 2);
			Assert.False(rear.Bridgh_Obj.activeSelf);
			Assert.Equal(new Vector3(0, 0, rear.FJOffset), Car(1, 1).FJ.transform.localPosition);
			Assert.Same(rear.BackHolo, front.BackHolo.TargetHolo);
			Assert.Same(rear.BackR_Hose, front.BackL_Hose.TargetHolo);
			Assert.Same(rear.BackL_Hose, front.BackR_Hose.TargetHolo);

			// The front car is not the turned one: its Init leaves it as it is.
			Press(g, front, "Init");
			g.Execute("wait 1");
			Assert.Equal(0f, front.transform.localEulerAngles.y, 2);
			Assert.True(front.Bridgh_Obj.activeSelf);
		}

		// BodyL and BodyR lean the car body 3 degrees to a side in 0.5 s, sway it 2 to the other
		// side and 1 back, and leave it upright; BodyUD drops it 0.12 in 0.16 s, bounces 0.05 up
		// and down and leaves it level. Only the car pressed moves.
		[Fact]
		public void TrainBodySway_LeansLeftRightAndDropsTheCarAndSettlesBack()
		{
			GameRunner g = Race(out _);
			TrainBody[] cars = { Car(0, 1), Car(1, 0), Car(1, 1) };
			string[] method = { "BodyL", "BodyR", "BodyUD" };
			float[] max = new float[3], min = new float[3];
			for (int c = 0; c < 3; c++) Press(g, cars[c], method[c]);
			for (int i = 0; i < 210; i++)
			{
				g.Execute("wait 1");
				for (int c = 0; c < 3; c++)
				{
					float v = c == 2 ? cars[c].BodyDir.localPosition.y : Mathf.DeltaAngle(0, cars[c].BodyDir.localEulerAngles.z);
					max[c] = Mathf.Max(max[c], v);
					min[c] = Mathf.Min(min[c], v);
				}
				Assert.Equal(Quaternion.identity, Car(0, 0).BodyDir.localRotation);
				Assert.Equal(Vector3.zero, Car(0, 0).BodyDir.localPosition);
			}
			Assert.Equal(3f, max[0], 0.01f);
			Assert.Equal(-2f, min[0], 0.01f);
			Assert.Equal(2f, max[1], 0.01f);
			Assert.Equal(-3f, min[1], 0.01f);
			Assert.Equal(0.05f, max[2], 0.001f);
			Assert.Equal(-0.12f, min[2], 0.001f);
			foreach (TrainBody b in cars)
			{
				Assert.Equal(Quaternion.identity, b.BodyDir.localRotation);
				Assert.Equal(Vector3.zero, b.BodyDir.localPosition);
			}
		}

		// Sparks fly from that side's wheels of both bogies of the car: fire anchors 0 and 1 are
		// the left ones, 2 and 3 the right ones.
		[Fact]
		public void TrainBodyFire_SparksFromThatSideOfBothBogies()
		{
			GameRunner g = Race(out _);
			TrainBody b = Car(0, 0);
			foreach (var (method, lit) in new[] { ("AddFire_L", new[] { 0, 1 }), ("AddFire_R", new[] { 2, 3 }) })
			{
				foreach (TrainBody c in Mgr.mTrainOrg[0].BodyList)
					for (int k = 0; k < c.m_Track.Length; k++)
						foreach (TrackFire f in c.pTrack(k).mTrackMdlData.FireMesh) f.WorldFireParticle.Stop();
				Press(g, b, method);
				for (int k = 0; k < b.m_Track.Length; k++)
					for (int f = 0; f < 4; f++)
						Assert.Equal(System.Array.IndexOf(lit, f) >= 0, b.pTrack(k).mTrackMdlData.FireMesh[f].WorldFireParticle.isPlaying);
				Assert.False(Car(0, 1).pTrack(0).mTrackMdlData.FireMesh[lit[0]].WorldFireParticle.isPlaying);
			}
		}

		// A running car derails to that side: its bogies slide 1.5 off the rail and 0.5 down
		// in 0.17 s; the other car stays on the rail.
		[Fact]
		public void TrainBodyOut_DerailsThatCarToTheSide()
		{
			GameRunner g = Race(out _);
			g.Execute("hold Joystick1Button0");
			g.Execute("wait 120");
			Assert.True(Car(0, 0).GetSpeed() > 0.2f);
			foreach (var (car, method, flag, x) in new[] { (1, "L_Out", TrainBody.eTrailBtlFlg.eTBF_L_OUT, -1.5f), (0, "R_Out", TrainBody.eTrailBtlFlg.eTBF_R_OUT, 1.5f) })
			{
				TrainBody b = Car(0, car);
				Press(g, b, method);
				Assert.True(b.ChkBtlFlg(flag));
				g.Execute("wait 11");
				for (int k = 0; k < b.m_Track.Length; k++)
				{
					Assert.Equal(x, b.pTrack(k).OutBone.localPosition.x, 3);
					Assert.Equal(-0.5f, b.pTrack(k).OutBone.localPosition.y, 3);
				}
				if (car == 1)
				{
					Assert.False(Car(0, 0).IsOutRun());
					Assert.Equal(Vector3.zero, Car(0, 0).pTrack(0).OutBone.localPosition);
				}
				Assert.Contains(b.name + " [TrainBody derailed " + method[0] + "]", g.Dump());
			}
		}

		// ---- scenery lights ------------------------------------------------------------------

		// The lamp on the pole (amb_pole) goes out (its flare's alpha to 0) and comes on again (to
		// 1) over 0.5 s, through a 1.1 overshoot; it comes on with a camera-direction transform
		// and no reflection ray too.
		[Fact]
		public void FlashObjectHideAndShowLight_TheLampGoesOutAndComesOn()
		{
			GameRunner g = Race(out _);
			FlashObject lamp = Mgr.mAmbMgr.AmbList[0].mFlashObject[0];
			Assert.Contains(lamp, Mgr.LightCam.FlashObjectList);
			FlashObjectData flare = lamp.FlashList[0];
			Assert.Equal(1f, flare.ShowColor.a);
			Press(g, lamp, "hide_light");
			g.Execute("wait 15");
			Assert.Equal(1.1f, flare.ShowColor.a, 1);
			g.Execute("wait 20");
			Assert.Equal(0f, flare.ShowColor.a);
			Assert.Equal(0f, flare.mRenderer.material.GetColor(Define.Shader_Color).a);
			lamp.tCamDir = new GameObject("Dir").transform;
			lamp.AngleXY = new Vector2(360, 360);
			Press(g, lamp, "show_light");
			g.Execute("wait 35");
			Assert.Equal(1f, flare.ShowColor.a);
			Assert.Equal(1f, flare.mRenderer.material.GetColor(Define.Shader_Color).a);
		}

		// With Dir flipped the developer's bogie goes on the rail turned round, and a length along
		// the rail is measured the other way.
		[Fact]
		public void TrackEditer_MovesTheBogieToTheRailFlipsItAndMeasuresLengths()
		{
			GameRunner g = Race(out StringWriter log);
			// A bogie from the H2000 set and the editer beside it, placed by hand.
			TrainTrack track = Object.Instantiate(Mgr.mDataMgr.GetLoadData("h2000_track")).GetComponent<TrainTrack>();
			track.name = "TestBogie";
			track.gameObject.SetActive(true);
			TrainWheel front = track.FrontWheel, rear = front.PrevWheel;
			TrackEditer ed = new GameObject("TrackEditer").AddComponent<TrackEditer>();
			ed.mTrack = track;
			ed.StartPos = front.WheelPos.gameObject;
			ed.EndPos = rear.WheelPos.gameObject;
			ed.Rail = 3;
			ed.No = 1;
			ed.len = 4;
			ed.rail_len = 5;
			g.Execute("wait 1");
			RailLine node = Mgr.mRailMgr.GetRailLine(3, 1);
			Vector3 along = Mgr.mRailMgr.GetRailLine(3, 2).transform.position - node.transform.position;
			Assert.Equal(10f, along.magnitude, 3);
			along.Normalize();

			foreach (int dir in new[] { 1, -1 })
			{
				if (dir < 0)
				{
					g.Execute("button TrackEditer _setdir");
					Assert.Equal(-1, ed.Dir);
					Assert.Equal(-1, track.Dir);
					Assert.Equal(-1, front.Dir);
					Assert.Equal(-1, rear.Dir);
				}
				// Turned round, len counts from the node back toward the one before it.
				Vector3 at = node.transform.position + along * dir * 4;
				g.Execute("button TrackEditer _move");
				g.Execute("wait 1");
				Assert.Same(node, front.NowRail);
				Assert.Equal(0f, Vector3.Distance(at, front.WheelPos.position), 3);
				Assert.Equal(0f, Vector3.Distance(at - along * dir * rear.WheelLength, rear.WheelPos.position), 3);

				g.Execute("button TrackEditer _chk_len");
				Assert.Equal(rear.WheelLength, ed.Len, 3);

				g.Execute("button TrackEditer _chk_rail_len");
				g.Execute("wait 1");
				Assert.Same(front.WheelPos, ed.RailStartT);
				Assert.Same(rear.WheelPos, ed.RailEndT);
				Assert.Equal(0f, Vector3.Distance(at + along * dir * 5, rear.WheelPos.position), 3);
				g.Execute("button TrackEditer _chk_len");
				Assert.Equal(5f, ed.Len, 3);
			}
			Assert.DoesNotContain("Exception", log.ToString());
		}

		// ---- sound and effects ---------------------------------------------------------------

		// StartRain (雨音開始) starts the rain loop at no volume and fades it in to full in 1 s.
		[Fact]
		public void TrainSoundStartRain_PlaysTheRainLoopFadingIn()
		{
			GameRunner g = Race(out _);
			TrainSound ts = Mgr.TrainUI.mTrainSound;
			Assert.False(ts.mRainAudio.IsPlay());
			Press(g, ts, "StartRain");
			Assert.True(ts.mRainAudio.IsPlay());
			Assert.Same(ts.RainBGM.loop, ts.mRainAudio.Loop_Player.clip);
			g.Execute("wait 1");
			float full = Mgr.GetRainVol() * Mgr.SoundVol() * Mgr.SoundVol();
			Assert.True(full > 0);
			Assert.True(ts.mRainAudio.Loop_Player.volume < full * 0.1f);
			g.Execute("wait 60");
			Assert.Equal(full, ts.mRainAudio.Loop_Player.volume, 3);
			Assert.Contains("playing " + ts.RainBGM.loop.name, g.Dump());
		}

		// Each wheel's spark and smoke copy is made with the material list of the template they
		// came from; GetMaterial (マテリアル取得) takes their own renderers' materials. The spark is
		// hidden between sparks, as the inspector still shows it.
		[Fact]
		public void WheelFireAndSmokeGetMaterial_TakeTheirOwnRenderersMaterials()
		{
			GameRunner g = Race(out _);
			TrackFirePrefab fire = Car(0, 0).pTrack(0).mTrackMdlData.FireMesh[0].GetComponentInParent<TrackFirePrefab>();
			Wheel_Fire spark = fire.GetComponentInChildren<Wheel_Fire>(true);
			WheelSmoke smoke = fire.GetComponentInChildren<WheelSmoke>(true);
			Assert.False(spark.gameObject.activeSelf);
			Assert.NotSame(spark.mMesh[0].materials[0], spark.FireUV[0]);
			Assert.NotSame(smoke.mMesh[0].materials[0], smoke.FireUV[0]);

			Press(g, spark, "GetMaterial");
			Press(g, smoke, "GetMaterial");
			Assert.Equal(spark.mMesh[0].materials, spark.FireUV);
			Assert.Equal(smoke.mMesh[0].materials, smoke.FireUV);
			Assert.Single(spark.FireUV);
			Assert.Single(smoke.FireUV);
		}

		// Open (open) asks MCI for the CD audio device; this machine has none, so the game logs the
		// error code and its text.
		[Fact]
		public void FVTMgrDebugButtons_LoadCutInAndErase()
		{
			GameRunner g = Race(out StringWriter log);
			FVT_Mgr f = Mgr.FVTMgr;
			Press(g, f, "DebugLoadStart");
			g.Execute("wait 5");
			Assert.Contains("FVTLoadOK!!", log.ToString());
			Press(g, f, "DebugStart");
			g.Execute("wait 90");
			FVT fvt = f.SearchFVT(2);
			Assert.True(fvt.gameObject.activeSelf);
			Assert.True(Mgr.mMsgWnd.ShowFlg);
			Assert.StartsWith("並んできたぞ", Mgr.mMsgWnd.MsgText.text);
			Press(g, f, "DebugEnd");
			g.Execute("wait 60");
			Assert.False(fvt.gameObject.activeSelf);
			Assert.False(Mgr.mMsgWnd.ShowFlg);
		}

		[Fact]
		public void CDAudioOpen_LogsTheMciErrorCodeAndText()
		{
			GameRunner g = TestGame.Menu(out StringWriter log);
			g.Execute("button GameMgr Open");
			Assert.Contains("button CDAudio.Open\nError: 263The specified device is not open or is not recognized by MCI.\n", log.ToString().Replace("\r\n", "\n"));
		}

		// IsCap on the capture camera: after its next render a PNG of the screen's size is written
		// to the working folder as SS<seconds since start>.png, and IsCap goes off.
		[Fact]
		public void ScreeenCaptureIsCap_WritesTheScreenAsPng()
		{
			GameRunner g = TestGame.Menu(out _);
			ScreeenCapture cap = Mgr.CaptureCamera.GetComponent<ScreeenCapture>();
			cap.IsCap = true;
			g.Execute("wait 1");
			string file = "SS" + Time.realtimeSinceStartup.ToString() + ".png";
			try
			{
				Assert.False(cap.IsCap);
				Assert.Equal(file, cap.FileName);
				byte[] png = File.ReadAllBytes(file);
				Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png[0..4]);
				Assert.Equal(Screen.width, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
				Assert.Equal(Screen.height, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
			}
			finally
			{
				File.Delete(file);
			}
			g.Execute("wait 1");
			Assert.False(File.Exists("SS" + Time.realtimeSinceStartup.ToString() + ".png"));
		}

		// ---- cGameMgr's inspector toggles ----------------------------------------------------

		// DebugFadeOut fades the screen out in 1 s and DebugFadeIn back in; each toggle goes off
		// once done.
		[Fact]
		public void DebugFadeOutAndIn_FadeTheScreenOutAndBackIn()
		{
			GameRunner g = TestGame.Menu(out _);
			FadeEntity fade = Mgr.mFade;
			Assert.False(fade.FadeImg.gameObject.activeSelf);
			Mgr.DebugFadeOut = true;
			g.Execute("wait 1");
			Assert.False(Mgr.DebugFadeOut);
			g.Execute("wait 60");
			Assert.True(fade.FadeImg.gameObject.activeSelf);
			Assert.Equal(1f, fade.FadeImg.material.GetFloat(Define.Shader_Per));
			Mgr.DebugFadeIn = true;
			g.Execute("wait 1");
			Assert.False(Mgr.DebugFadeIn);
			g.Execute("wait 60");
			Assert.Equal(0f, fade.FadeImg.material.GetFloat(Define.Shader_Per));
			Assert.False(fade.FadeImg.gameObject.activeSelf);
		}

		// DebugSerachFlashObject registers the lights of the rails and scenery with the light
		// camera again and sets their flares up on its texture.
		[Fact]
		public void DebugSerachFlashObject_RegistersTheSceneryLightsAgain()
		{
			GameRunner g = Race(out _);
			FlashObject lamp = Mgr.mAmbMgr.AmbList[0].mFlashObject[0];
			Mgr.LightCam.FlashObjectList.Clear();
			lamp.FlashList[0].mRenderer.material.SetTexture(Define.Shader_RenderTex, null);
			Mgr.DebugSerachFlashObject = true;
			g.Execute("wait 1");
			Assert.False(Mgr.DebugSerachFlashObject);
			Assert.Equal(new[] { lamp }, Mgr.LightCam.FlashObjectList);
			Assert.Same(Mgr.LightCam.m_LightCamColorTex, lamp.FlashList[0].mRenderer.material.GetTexture(Define.Shader_RenderTex));
		}

		// DebugSerachTrainOrg takes the trains again from the battle list and sets the race up
		// for them: the player train checks blocks, the event, rain and CPU checkers watch both
		// trains, and the block window is around the player's rail.
		[Fact]
		public void DebugSerachTrainOrg_SetsTheRaceUpForTheTrainsAgain()
		{
			GameRunner g = Race(out _);
			TrainOrg player = Mgr.mTrainOrg[0], cpu = Mgr.mTrainOrg[1];
			ScriptEngine se = Mgr.mComicMgr.mScriptEngine;
			EventCheckerMgr[] checkers = { se.mEventCheckerMgr, se.mRainCheckerMgr, se.mCpuCheckerMgr };
			player.IsBlockCheker = false;
			foreach (EventCheckerMgr c in checkers) c.PlayerTrain = c.CPUTrain = null;
			Mgr.mRailMgr.mRailBlockMgr.ChangeBlock(40, 1, 3);
			Rail home = player.GetTopTrainBody().GetTopRailLine().Parent;
			Assert.False(home.gameObject.activeInHierarchy);

			Mgr.DebugSerachTrainOrg = true;
			g.Execute("wait 1");
			Assert.False(Mgr.DebugSerachTrainOrg);
			Assert.Equal(new[] { player, cpu }, Mgr.mTrainOrg);
			Assert.True(player.IsBlockCheker);
			Assert.False(cpu.IsBlockCheker);
			foreach (EventCheckerMgr c in checkers)
			{
				Assert.Same(player, c.PlayerTrain);
				Assert.Same(cpu, c.CPUTrain);
			}
			Assert.True(home.gameObject.activeInHierarchy);
			Assert.Same(cpu, Mgr.mControll.mCPURoot.mCPUTrain);
		}

		// ---- menu (behind the trial gate) ----------------------------------------------------

		static (float max, float min) Watch(GameRunner g, int frames, System.Func<float> value)
		{
			float max = value(), min = value();
			for (int i = 0; i < frames; i++)
			{
				g.Execute("wait 1");
				max = Mathf.Max(max, value());
				min = Mathf.Min(min, value());
			}
			return (max, min);
		}

		// On the book ring, the book pops: Hide overshoots to Book_Size + 0.2 and shrinks away,
		// Show grows to the same overshoot and settles at Book_Size, EnterScale bounces 0.1 up and
		// CanselScale 0.2 down.
		[Fact]
		public void BookIconPops_HideShowEnterAndCancel()
		{
			GameRunner g = TestGame.Gate(TestGame.Menu(out _));
			g.Execute("wait 60");
			BookIcon book = Mgr.mMenuSceneMgr.mBookSelect.BookIconList[0];
			float size = book.Book_Size;
			System.Func<float> scale = () => book.ScaleObject[0].transform.localScale.x;
			Assert.Equal(size, scale(), 3);
			foreach (var (method, most, least, end) in new[] { ("Hide", size + 0.2f, 0f, 0f), ("Show", size + 0.2f, 0f, size),
				("EnterScale", size + 0.1f, size, size), ("CanselScale", size, size - 0.2f, size) })
			{
				Press(g, book, method);
				var (max, min) = Watch(g, 70, scale);
				Assert.Equal(most, max, 0.01f);
				Assert.Equal(least, min, 0.01f);
				Assert.Equal(end, scale(), 3);
			}
		}

		// On the train grid an icon picked by 1P gets a yellow cursor, by 2P a cyan one, by both a
		// green one, and by nobody none; picking pops it to 1.1, dropping back to 1. EnterScale
		// bounces it up to 1.2 and CanselScale down to 0.8, both settling at 1.1. The first icon
		// (1P's pick when the grid opens) is the one its path names.
		[Fact]
		public void IconRotSelectAndPops_CursorColourAndScale()
		{
			GameRunner g = TrainGrid();
			IconRot icon = Mgr.mMenuSceneMgr.mTrainSelect.IconList[0];
			System.Func<float> scale = () => icon.Img[0].transform.localScale.x;
			Assert.True(icon.Select1P && !icon.Select2P);
			foreach (var (method, one, two, colour) in new[] { ("debug_select2P", true, true, new Color(0.2f, 1f, 0.2f)), ("debug_select1P", false, true, Color.cyan),
				("debug_select2P", false, false, Color.clear), ("debug_select1P", true, false, Color.yellow) })
			{
				Press(g, icon, method);
				g.Execute("wait 20");
				Assert.Equal(one, icon.Select1P);
				Assert.Equal(two, icon.Select2P);
				Assert.Equal(colour != Color.clear, icon.Cur[0].gameObject.activeSelf);
				if (colour != Color.clear) Assert.Equal(colour, icon.Cur[0].material.GetColor(Define.Shader_EmissionColor));
				Assert.Equal(colour != Color.clear ? 1.1f : 1f, scale(), 3);
			}
			foreach (var (method, most, least) in new[] { ("EnterScale", 1.2f, 1.1f), ("CanselScale", 1.1f, 0.8f) })
			{
				Press(g, icon, method);
				var (max, min) = Watch(g, 30, scale);
				Assert.Equal(most, max, 0.01f);
				Assert.Equal(least, min, 0.01f);
				Assert.Equal(1.1f, scale(), 3);
			}
		}

		// Show1P slides the 1P preview in again (z -14 to 8 in 1 s) with the train under the mouse;
		// Show2P slides the 2P preview in with train Train2PNo.
		[Fact]
		public void TrainSelectShow1PAnd2P_SlideThePreviewTrainsIn()
		{
			GameRunner g = TrainGrid();
			TrainSelect trains = Mgr.mMenuSceneMgr.mTrainSelect;
			Vector3 p = Mgr.mMainCamera.ThisCam.WorldToScreenPoint(trains.IconList[4].mBox.transform.position);
			g.Execute("mouse " + Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y));
			g.Execute("wait 70");
			Assert.Equal(4, trains.RayHitIndex);
			trains.Train2PNo = 3;
			for (int slot = 0; slot < 2; slot++)
			{
				Assert.Equal(8f, trains.TrainPos[slot].localPosition.z, 3);
				Press(g, trains, slot == 0 ? "Show1P" : "Show2P");
				g.Execute("wait 1");
				Assert.True(trains.TrainPos[slot].localPosition.z < -13f);
				g.Execute("wait 60");
				Assert.Equal(8f, trains.TrainPos[slot].localPosition.z, 3);
				Assert.True(trains.TrainSelectList[slot].TrainList[slot == 0 ? 4 : 3].gameObject.activeSelf);
			}
			Assert.False(trains.TrainSelectList[0].TrainList[0].gameObject.activeSelf);
		}
	}
}
