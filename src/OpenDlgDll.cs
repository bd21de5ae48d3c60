/*
 * Calls the Windows common file dialogs through Comdlg32 interop. OpenFileName mirrors the native
 * dialog structure field by field in sequential layout. Its setup methods fill in the size,
 * filter, buffers, start folder, title and flags before the object is passed to FileOpen or
 * SaveAs, and the native call writes the chosen path back into file.
 */
using System;
using System.Runtime.InteropServices;	
using UnityEngine;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public class OpenFileName
{
    public int structSize = 0;			//構造体のサイズ
	public IntPtr dlgOwner = IntPtr.Zero; 
	public IntPtr instance = IntPtr.Zero;
    public String filter = null; 	//フィルター文字
    public String  customFilter = null;
    public int maxCustFilter = 0;
    public int filterIndex = 0;
    public String file = null;		//選択したファイル名
    public int maxFile = 0;
    public String  fileTitle = null;
    public int maxFileTitle = 0;
    public String initialDir = null;
    public String title = null;
    public int flags = 0;
    public short fileOffset = 0;
    public short fileExtension = 0;
    public String defExt = null;
    public IntPtr custData = IntPtr.Zero;
    public IntPtr hook = IntPtr.Zero;
    public String templateName = null;
    public IntPtr reservedPtr = IntPtr.Zero;
    public int reservedInt = 0;
    public int flagsEx = 0;
	
	/// <summary>
	/// Must run before either dialog call, because it sets structSize from this class's own
	/// marshalled size, which the native call checks. The filter is a list of NUL-separated
	/// description and pattern pairs, so the caller's filter must itself hold both parts, e.g.
	/// "Text\0*.txt".
	/// </summary>
	public void SetOpenFile(string filter,string ext)
	{
		//構造体のサイズ
		structSize = Marshal.SizeOf(this);

		//オールドファイル追加
		this.filter = "All Files\0*.*\0"+filter+"\0";		
				
		//文字列をバイト配列に変換 (念のためNull文字が入った構成にする)
		file = new String( new char[256] );
		// file and fileTitle are buffers of 256 and 64 NUL characters; maxFile and maxFileTitle
		// report those lengths to the dialog, which writes its results into them.
		maxFile = file.Length;
		fileTitle = new String( new char[ 64 ] );
		maxFileTitle = fileTitle.Length;
 
		
		//ファイルダイアログで開くパス
		initialDir = Application.dataPath;
		title = "ファイルを開く";
		//既定のファイル拡張子
		defExt = ext;		
		//Flag関連
		flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000008;  
	}
	//存在しないファイル名が入力されたら、自動的に追加する 上書きのとき警告を出す
	public void SetSaveAs(string filter,string ext)
	{
		// Reuses the open setup, then replaces the title and the whole flags value instead of
		// adding to it.
		SetOpenFile(filter,ext);
		title = "名前をつけて保存";	
		flags = 0x00000002 | 0x00000004;
	}
}



//Windows拡張のDLLをインポートしてファイルダイアログを開く 
public class OpenDlgDll
{
    [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
    public static extern bool GetOpenFileName([In, Out] OpenFileName ofn);

    [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
    public static extern bool GetSaveFileName([In, Out] OpenFileName ofn);

	/// <summary>
	/// Returns false when the user cancels or the call fails; on true, ofn.file holds the chosen
	/// path.
	/// </summary>
	public static bool FileOpen([In, Out] OpenFileName ofn)
	{
		return GetOpenFileName (ofn);
	}
	
    public static bool SaveAs([In, Out] OpenFileName ofn)
    {
        // The process working directory is saved and restored around the call, since the save
        // dialog can change it while the user browses.
        string CurrentDir = System.IO.Directory.GetCurrentDirectory();

        bool result = GetSaveFileName(ofn);
		
        System.IO.Directory.SetCurrentDirectory(CurrentDir);
		
        return result;
    }
}
