/*
 * Tests how start-up reads the Main settings file and how the closing save writes it, in binary
 * and XML form, and what happens when the file is missing, damaged or of another version. The
 * constructor snapshots Program's static state and points MyDataDir at a fresh temporary folder.
 * Dispose restores that state, along with AutoDesktop.Stgs, and deletes the folder. Write and Read
 * call CDataAndSettings directly, so each test seeds a file, runs InitDataAndSettings or
 * SaveDataAndStgs, and checks the file or Program's fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Library;
using PlainDesktop;
using Xunit;

namespace PlainDesktop.Tests
{
	/// <summary>
	/// The Main settings file as Main reads it at the start (InitDataAndSettings) and writes it at the
	/// end (SaveDataAndStgs), each test in its own data folder; the program's state is put back after.
	/// </summary>
	[Collection("Program")]
	public class SettingsTests : IDisposable
	{
		readonly Program.CSave save;
		readonly string dataDir;
		readonly bool binary;
		/// <summary>
		/// The GUID in "N" format gives each test instance its own folder, so no test sees
		/// another's files.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "pdt-" + Guid.NewGuid().ToString("N"));

		public SettingsTests()
		{
			App.Init();
			save = Program.oSave; dataDir = Program.MyDataDir; binary = Program.SerializeBinary;
			Directory.CreateDirectory(dir);
			Program.MyDataDir = dir;
		}

		public void Dispose()
		{
			Program.oSave = save; Program.MyDataDir = dataDir; Program.SerializeBinary = binary;
			AutoDesktop.Stgs = save.AutoDtStgs;
			// Both flags are set during a run, so they are cleared to give the next test a fresh
			// start.
			Program.InitStgsOrCancel = DialogResult.None; Program.DataAndStgsSaved = false;
			Directory.Delete(dir, true);
		}

		static void Write(string dir, string version, bool binary)
		{
			// ImageCacheMax 7 differs from the default 30, so reading back 7 proves the file
			// itself was loaded.
			CDataAndSettings.Save(dir, "Main", new Program.CSave() { Version = version, ImageCacheMax = 7 }, binary, false, out string error);
			Assert.Null(error);
		}

		static Program.CSave Read(string dir, out bool binary)
		{
			var o = (Program.CSave)CDataAndSettings.Load(dir, "Main", typeof(Program.CSave), out binary, out string error);
			Assert.Null(error);
			return o;
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void MainSettingsReadAndSaved(bool bin)
		{
			Write(dir, "8.11.0.0", bin);
			Program.oSave = null;
			Program.InitDataAndSettings();
			Assert.Equal((7, bin, DialogResult.None), (Program.oSave.ImageCacheMax, Program.SerializeBinary, Program.InitStgsOrCancel));
			Program.oSave.ImageCacheMax = 9;
			// Going back one second absorbs clock resolution, so the saved Date can be required to
			// be strictly later.
			var start = DateTime.Now.AddSeconds(-1);
			Program.SaveDataAndStgs();
			// Saved once, in the format it was read in.
			Program.oSave.ImageCacheMax = 10;
			Program.SaveDataAndStgs();
			var o = Read(dir, out bool readBin);
			Assert.Equal((9, bin, "8.11.0.0"), (o.ImageCacheMax, readBin, o.Version));
			Assert.True(o.Date > start);
			// Exactly one file remains: binary is stored under the bare name "Main", XML as
			// "Main.xml".
			Assert.Equal(new[] { bin ? "Main" : "Main.xml" }, Directory.GetFiles(dir).Select(Path.GetFileName));
		}

		[Fact]
		public void NoSettingsFileGivesDefaults()
		{
			Program.oSave = null;
			Program.InitDataAndSettings();
			Assert.Equal((30, "8.11.0.0", true), (Program.oSave.ImageCacheMax, Program.oSave.Version, Program.SerializeBinary));
			Assert.True(Program.oSave.Tooltip.Enabled);
		}

		[Fact]
		public void DamagedSettingsFileStopsTheStart()
		{
			// An unclosed tag makes the XML unreadable, and the exception message must name its
			// full path.
			File.WriteAllText(Path.Combine(dir, "Main.xml"), "<Main");
			Program.oSave = null;
			Assert.Contains("設定ファイル " + Path.Combine(dir, "Main.xml") + " を読み込めません。",
				Assert.ThrowsAny<Exception>(() => Program.InitDataAndSettings()).Message);
		}

		/// <summary>Yes: defaults; No: the file as it is; Cancel: the run stops (Main returns before saving).</summary>
		[Theory]
		[InlineData(DialogResult.Yes, 30)]
		[InlineData(DialogResult.No, 7)]
		[InlineData(DialogResult.Cancel, 7)]
		public void VersionMismatch(DialogResult answer, int cacheMax)
		{
			Write(dir, "8.10.0.0", false);
			Program.oSave = null;
			string msg = null;
			// App.Modal runs start-up while the version message box is open, captures its text,
			// and clicks the button whose DialogResult matches the answer.
			App.Modal(() => { Program.InitDataAndSettings(); return 0; }, f => f is MsgBoxA, f => {
				msg = ((MsgBoxA)f).Data.Msg;
				App.All(f).OfType<Button>().First(b => b.DialogResult == answer).PerformClick();
			});
			Assert.StartsWith("設定ファイル Main のバージョン 8.10.0.0 は期待値 8.11.0.0 と異なります。\r\n初期化しますか？", msg);
			Assert.Equal(answer, Program.InitStgsOrCancel);
			if (answer == DialogResult.Cancel) return;
			// Yes yields the default 30 and No keeps the file's 7, and in both cases the version
			// reads 8.11.0.0.
			Assert.Equal((cacheMax, "8.11.0.0"), (Program.oSave.ImageCacheMax, Program.oSave.Version));
		}
	}
}
