/*
 * Collects file names with version numbers. Init must run before AddFile, which appends without
 * checking for duplicates.
 */
using UnityEngine;
using System.Collections.Generic;

public class FileVerTbl
{
	public string file_name;
	public int file_ver;
}

public class FileTbl
{
	public List<FileVerTbl> DLTbl;

	public void Init()
	{
		DLTbl = new List<FileVerTbl>();
	}

	public void AddFile(FileVerTbl p)
	{
		DLTbl.Add(p);
	}
}
