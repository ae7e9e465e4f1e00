using UnityEngine;
using System;
using System.Collections;
using System.IO;

[System.Serializable]
public class CompareFileInfo : IComparer 
{
	public virtual  int  Compare( object  x ,   object  y   ) {
		FileInfo  downloadInfo  =  null ;
		FileInfo  localInfo  =  null ;
		
		downloadInfo = (((FileInfo)(y)) as FileInfo);
		localInfo = (((FileInfo)(x)) as FileInfo);
		// Arguments are swapped, so sorting puts the most recently written file first.
		return DateTime.Compare(downloadInfo.LastWriteTime, localInfo.LastWriteTime);
	}
}
