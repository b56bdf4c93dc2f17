/*
 * Reads and writes one DataContract object as a settings file, either as binary XML with no
 * extension or as indented text XML with ".xml". Load prefers the binary file and returns null
 * both when neither file exists and when reading fails; only a failure sets error. Save serializes
 * into memory first, then creates the folder, optionally copies the current files to "Prev" names,
 * writes the file and deletes the file in the other format.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Library {
	/// <summary>
	/// 設定とデータのファイル（DataContract）の読み書き。
	/// 形式はバイナリ（拡張子無し）と XML（.xml）。読み込みはバイナリが在ればバイナリを優先する。
	/// </summary>
	internal static class CDataAndSettings {
		static string FilePath(string dir, string name, bool binary, string suffix = null) {
			// For name "Settings": binary gives "Settings", text gives "Settings.xml", and suffix
			// "Prev" with text gives "SettingsPrev.xml".
			return Path.Combine(dir, name + suffix + (binary ? null : ".xml"));
		}

		/// <summary>
		/// dir の name のファイルを読み込む。ファイルが無ければ null（error も null）。
		/// </summary>
		/// <param name="binary">読んだ（無ければ書く既定の）形式がバイナリなら true。</param>
		/// <param name="error">読み込めなかった時のメッセージ。以外は null。</param>
		internal static object Load(string dir, string name, Type type, out bool binary, out string error) {
			error = null;
			// Binary unless only the XML file exists: if both exist binary wins, and if neither
			// exists binary is returned as the format a later Save should write.
			binary = !File.Exists(FilePath(dir, name, false)) || File.Exists(FilePath(dir, name, true));
			string path = FilePath(dir, name, binary);
			// A missing file returns null and leaves error null, so callers can tell "no file"
			// apart from "unreadable file".
			if (!File.Exists(path)) return null;
			try {
				// Quotas.Max removes the reader's size and depth limits, so large settings are not
				// rejected.
				using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
				using (XmlDictionaryReader reader = binary
						? XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max)
						: XmlDictionaryReader.CreateTextReader(stream, XmlDictionaryReaderQuotas.Max)) {
					return new DataContractSerializer(type).ReadObject(reader);
				}
			} catch (Exception e) {
				error = "設定ファイル " + path + " を読み込めません。\r\n" + e.Message;
				return null;
			}
		}

		/// <summary>
		/// obj を dir の name のファイルに書き込む。もう一方の形式のファイルは消す（読み込みはバイナリ優先のため）。
		/// obj が null なら null を書く（読み込むと null で、初期設定になる）。
		/// </summary>
		/// <param name="keepPrev">書く前に、旧ファイルを name の後部に Prev を付けたファイルに残す。</param>
		/// <param name="error">書き込めなかった時のメッセージ。以外は null。</param>
		internal static void Save<T>(string dir, string name, T obj, bool binary, bool keepPrev, out string error) {
			error = null;
			string path = FilePath(dir, name, binary);
			try {
				// Serializing into memory first means a serialization failure happens before any
				// file is touched.
				var stream = new MemoryStream();
				using (XmlDictionaryWriter writer = binary
						? XmlDictionaryWriter.CreateBinaryWriter(stream)
						: XmlDictionaryWriter.CreateDictionaryWriter(XmlWriter.Create(stream, new XmlWriterSettings { Indent = true }))) {
					new DataContractSerializer(typeof(T)).WriteObject(writer, obj);
				}
				Directory.CreateDirectory(dir);
				// Existing files in both formats are copied to their Prev names, replacing older
				// Prev files.
				if (keepPrev)
					foreach (bool bin in new bool[] { true, false })
						if (File.Exists(FilePath(dir, name, bin)))
							File.Copy(FilePath(dir, name, bin), FilePath(dir, name, bin, "Prev"), true);
				File.WriteAllBytes(path, stream.ToArray());
				// Deleting the other format ensures Load, which prefers binary, reads the file
				// that was just written; File.Delete does not fail when that file does not exist.
				File.Delete(FilePath(dir, name, !binary));
			} catch (Exception e) {
				error = "設定ファイル " + path + " に書き込めません。\r\n" + e.Message;
			}
		}
	}
}
