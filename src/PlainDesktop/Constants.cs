namespace PlainDesktop
{
	/// <summary>
	/// ツール・ボタンの初期表示。表示は SetToolbarAndButtons で ToolBtText から設定し直す。
	/// </summary>
	internal static class Constants
	{
		internal const string csBtNameTask = "[[]]";	//タスクビュー
		internal const string csBtNameCrcl = "M";		//マイ・デスクトップ
		internal const string csBtNameDial = "A";		//自動仮想デスクトップ
		internal const string csBtNameCrte = "☐";		//作成
		internal const string csBtNameRmv = "☒";		//削除
		/// <summary>
		/// SetToolbarAndButtons always shows "―" on the minimize button, whatever text is
		/// configured.
		/// </summary>
		internal const string csBtNameMnmz = "―";		//最小化
		internal const string csBtNameKeep = "－";		//表示したまま
		internal const string csNumber = "";			//番号（初期値は無し）
	}
}
