/*
 * Builds a cSoundMgr directly with a given number of BGM players and checks how background music
 * played under integer ids is placed on those players. Each id holds its own player, stopping one
 * id leaves the others running, and playing an id again reuses its player. An intro plays once and
 * is then followed by its loop on the same player without a gap.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SoundMgrTests
	{
		static cSoundMgr NewSoundMgr(int players)
		{
			// Resets engine state so each test starts with no leftover objects, and sends debug
			// output nowhere.
			EngineLoop.Reset();
			Debug.Out = TextWriter.Null;
			cSoundMgr mgr = new GameObject("SoundMgr").AddComponent<cSoundMgr>();
			mgr.BGM_Player = new BGMPlayer[players];
			for (int i = 0; i < players; i++)
			{
				var go = new GameObject("BGM" + i);
				// The object stays inactive while its components are added and Loop_Player is
				// wired, and is switched on only afterwards.
				go.SetActive(false);
				go.transform.parent = mgr.transform;
				BGMPlayer p = go.AddComponent<BGMPlayer>();
				p.Loop_Player = go.AddComponent<AudioSource>();
				p.Loop_Player.playOnAwake = false;
				go.SetActive(true);
				mgr.BGM_Player[i] = p;
			}
			return mgr;
		}

		static BGM NewBGM(string name, float seconds = 10f)
		{
			// A mono clip at 44100 samples a second; the default 10 s gives 441000 samples.
			return new BGM { loop = AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false) };
		}

		static BGMPlayer PlayerOf(cSoundMgr mgr, int id)
		{
			// Returns null when no player holds the id.
			return System.Array.Find(mgr.BGM_Player, p => p.BGMNo == id);
		}

		[Fact]
		public void IdsPlayApart_AndStoppingOneIdStopsOnlyIt()
		{
			cSoundMgr mgr = NewSoundMgr(4);
			mgr.PlayBGM(0, NewBGM("menu"));
			mgr.PlayBGM(1203, NewBGM("comic"), false, 50f);
			mgr.PlayBGM(-1000, NewBGM("stage"), true, 100f);

			// Id 0 is placed on player 0.
			Assert.Same(mgr.BGM_Player[0], PlayerOf(mgr, 0));	// the menu's spectrum reads player 0
			Assert.Equal("comic", PlayerOf(mgr, 1203).Loop_Player.clip.name);
			Assert.Equal("stage", PlayerOf(mgr, -1000).Loop_Player.clip.name);
			Assert.True(mgr.IsBGMPlay(0) && mgr.IsBGMPlay(1203) && mgr.IsBGMPlay(-1000));

			BGMPlayer comic = PlayerOf(mgr, 1203);
			// A stop with time 0 ends only id 1203; ids 0 and −1000 and player 0 keep playing.
			mgr.StopBGM(1203, 0f);
			Assert.False(mgr.IsBGMPlay(1203));
			Assert.False(comic.IsPlay());
			Assert.True(mgr.IsBGMPlay(0) && mgr.IsBGMPlay(-1000));
			Assert.True(mgr.BGM_Player[0].IsPlay());
		}

		[Fact]
		public void PlayingAnIdAgainReusesItsPlayer()
		{
			cSoundMgr mgr = NewSoundMgr(3);
			mgr.PlayBGM(-1000, NewBGM("first"));
			mgr.PlayBGM(-1000, NewBGM("second"));

			// A second play of −1000 leaves exactly one player playing, now with the new clip.
			Assert.Single(System.Array.FindAll(mgr.BGM_Player, p => p.IsPlay()));
			Assert.Equal("second", PlayerOf(mgr, -1000).Loop_Player.clip.name);
		}

		[Fact]
		public void AnIntroIsFollowedByItsLoopOnTheSamePlayer()
		{
			cSoundMgr mgr = NewSoundMgr(2);
			BGM bgm = NewBGM("loop");
			bgm.intro = AudioClip.Create("intro", 44100 / 20, 1, 44100, false);	// 0.05 s
			mgr.PlayBGM(0, bgm);
			Assert.Equal("intro", mgr.BGM_Player[0].Loop_Player.clip.name);
			// The intro plays first, with looping off.
			Assert.False(mgr.BGM_Player[0].Loop_Player.loop);

			// IsBGMPlay stays true on every frame across the intro's end, and then the loop clip
			// is playing with looping on.
			for (int i = 0; i < 10; i++)
			{
				EngineLoop.Frame();
				Assert.True(mgr.IsBGMPlay(0));
			}
			Assert.Equal("loop", mgr.BGM_Player[0].Loop_Player.clip.name);
			Assert.True(mgr.BGM_Player[0].Loop_Player.loop);
		}
	}
}
