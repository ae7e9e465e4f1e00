/*
 * Sorts FileInfo objects newest first by last write time, because y is compared against x.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

[System.Serializable]
public class CompareFileInfo : IComparer 
{
	public virtual  int  Compare( object  x ,   object  y   ) {
		FileInfo yInfo = (FileInfo)y;
		FileInfo xInfo = (FileInfo)x;
		return DateTime.Compare(yInfo.LastWriteTime, xInfo.LastWriteTime);
	}
}
