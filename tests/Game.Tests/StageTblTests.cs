/*
 * Feeds stage table text to StageTblMgr.Open and checks the arrays it fills for each bracketed
 * section, then checks that Remove empties them. A second test mixes malformed rows with good
 * ones: each bad row is left out with a logged message while the rows around it are kept, and a
 * null text makes Open return false.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StageTblTests
	{
		// A StageTblMgr as CreateStageMgr wires it: Mgr set (the cGameMgr stays inactive, so it
		// does not boot).
		static StageTblMgr NewTbl(StringWriter log)
		{
			EngineLoop.Reset();
			// Debug output goes to the given writer so that the tests can count the logged errors.
			Debug.Out = log;
			GameObject gm = new GameObject("cGameMgr");
			gm.SetActive(false);
			StageTblMgr tbl = new GameObject("StageTblMgr").AddComponent<StageTblMgr>();
			tbl.SetGameMgr(gm.AddComponent<cGameMgr>());
			return tbl;
		}

		/// <summary>
		/// Sections open with a bracketed name; columns are tab-separated, vectors are
		/// comma-separated, and a line starting with // is ignored. A rail row has eight fixed
		/// columns followed by one prev/next pair per line: row 0's trailing "-1 1" gives one line
		/// whose next rail is 1, and row 1's "0 -1 0 -1" gives two lines.
		/// </summary>
		const string Table =
			"// test stage\n" +
			"[mdl_list]\n" +
			"rail_a\t-1\t0\n" +
			"pole\t-1\t0x20\n" +
			"[rail_list]\n" +
			"0\t-1\t0\t0,0,0\t0,0,0\t1\t0\t-1\t-1\t1\n" +
			"0\t0\t1\t0,0.5,0\t0,2,0\t1.5\t65536\t254\t0\t-1\t0\t-1\n" +
			"[rail_pri]\n" +
			"0\t1\n" +
			"[rail_pos]\n" +
			"0\t100\t2.5\n" +
			"[amb_list]\n" +
			"1\t40\n" +
			"[amb_data]\n" +
			"0\t1\t-1\t3,0,0\t0,90,0\t0,1,0\t1\t0.5\n" +
			"[station]\n" +
			"st_tq\t3\n" +
			"[station_data]\n" +
			"0\t1\t12.5\tKita Eki\tきたえき\n" +
			"[event_data]\n" +
			"7\t1\t0\t4\n" +
			"[rain_data]\n" +
			"0\t100\t-1\t0\t1\t2\t3\t4\t5\t6\n" +
			"[cpu_data]\n" +
			"1\t1\t2\t10\t50\t120\t60\n";

		[Fact]
		public void Open_ReadsEverySection()
		{
			StageTblMgr tbl = NewTbl(new StringWriter());
			Assert.True(tbl.Open(Table));

			Assert.Equal(2, tbl.MdlList.Length);
			Assert.Equal("pole", tbl.MdlList[1].mdl_name);
			Assert.Equal(-1, tbl.MdlList[1].kasenchu_mdl);
			// The flag column is read as hex here: 0x20 becomes 32.
			Assert.Equal(0x20ul, tbl.MdlList[1].flg);

			Assert.Equal(2, tbl.RailList.Length);
			rail_list r = tbl.RailList[1];
			// Row 1's columns in order: model 0, prev 0, block 1, then after offset, direction,
			// per 1.5 and flag 65536 comes model number 254.
			Assert.Equal(new[] { 0, 0, 1, 254 }, new[] { r.mdl_no, r.prev_rail, r.block, r.kasenchu_mdl_no });
			Assert.Equal(new Vector3(0, 0.5f, 0), r.offsetpos);
			Assert.Equal(new Vector3(0, 2, 0), r.dir);
			Assert.Equal(1.5f, r.per);
			Assert.Equal(65536ul, r.flg);
			Assert.Equal(2, r.r.Length);
			Assert.Equal(new[] { 0, -1, 0, -1 }, new[] { r.r[0].prev.rail, r.r[0].next.rail, r.r[1].prev.rail, r.r[1].next.rail });
			Assert.Equal(1, tbl.RailList[0].r[0].next.rail);

			Assert.Equal(1, tbl.RailPriList[0].pri_rail_index);
			// The rail_pos row "0 100 2.5" gives rail 0, number 100 and position 2.5.
			Assert.Equal(new[] { 0, 100 }, new[] { tbl.RailPos[0].r.rail, tbl.RailPos[0].r.no });
			Assert.Equal(2.5f, tbl.RailPos[0].p);

			amb_data a = tbl.AmbList[0].datalist[0];
			Assert.Equal(1, tbl.AmbList[0].rail_no);
			Assert.Equal(new Vector3(3, 0, 0), a.offsetpos);
			Assert.Equal(new Vector3(0, 90, 0), a.dir);
			Assert.Equal(new Vector3(0, 1, 0), a.joint_dir);
			Assert.Equal(0.5f, a.size_per);

			Assert.Equal("st_tq", tbl.Station_Str);
			Assert.Equal(3, tbl.Station_Line);
			Assert.Equal("Kita Eki", tbl.StationDataList[0].StationName);
			Assert.Equal("きたえき", tbl.StationDataList[0].Hurigana);
			Assert.Equal(12.5f, tbl.StationDataList[0].Offset);

			Assert.Equal(7, tbl.EventDataList[0].event_no);
			Assert.Empty(tbl.EventDataList[0].param);
			// The rain row's last six columns, 1 to 6, become its param array.
			Assert.Equal(new float[] { 1, 2, 3, 4, 5, 6 }, tbl.RainDataList[0].param);
			// The seven cpu_data columns map in order to rail, train, run type, min and max
			// length, max speed and min speed.
			Assert.Equal(new[] { 1, 1, 2, 10, 50, 120, 60 }, new[] { tbl.CpuDataList[0].rail, tbl.CpuDataList[0].train_no,
				tbl.CpuDataList[0].run_type, tbl.CpuDataList[0].min_len, tbl.CpuDataList[0].max_len,
				tbl.CpuDataList[0].max_speed, tbl.CpuDataList[0].min_speed });

			tbl.Remove();
			Assert.Empty(tbl.RailList);
			Assert.Empty(tbl.CpuDataList);
		}

		// Short rows, unreadable values, rows of an unknown section and an odd link column are
		// skipped with an error; the rows around them are read. No text at all is refused.
		[Fact]
		public void Open_SkipsBadRows_AndRefusesNoText()
		{
			StringWriter log = new StringWriter();
			StageTblMgr tbl = NewTbl(log);
			// Only the row with model 3 is read, because the others have 7 columns, a two-part
			// vector, or 11 columns that leave a link pair half filled. The cpu row with "fast" in
			// a number column is skipped as well, so four rows are logged as skipped and the
			// [track] section is named as unknown.
			Assert.True(tbl.Open(
				"[rail_list]\n" +
				"0\t-1\t0\t0,0,0\t0,0,0\t1\t0\n" +						// too few columns
				"0\t-1\t0\t0,0\t0,0,0\t1\t0\t-1\t-1\t-1\n" +			// a vector of two
				"0\t-1\t0\t0,0,0\t0,0,0\t1\t0\t-1\t-1\t-1\t5\n" +		// half a link pair
				"3\t-1\t0\t0,0,0\t0,0,0\t1\t0\t-1\t-1\t-1\n" +
				"[track]\n" +
				"1\t2\n" +
				"[cpu_data]\n" +
				"1\t1\tfast\t10\t50\t120\t60\n" +
				"1\t1\t2\t10\t50\t120\t60\n"));

			Assert.Single(tbl.RailList);
			Assert.Equal(3, tbl.RailList[0].mdl_no);
			Assert.Single(tbl.CpuDataList);
			Assert.Equal(2, tbl.CpuDataList[0].run_type);
			string text = log.ToString();
			Assert.Equal(4, text.Split("row skipped").Length - 1);
			Assert.Contains("unknown section [track]", text);

			// Open returns false for null, and the rail read before is gone, so a refused Open
			// also leaves the tables empty.
			Assert.False(tbl.Open(null));
			Assert.Empty(tbl.RailList);
		}
	}
}
