/*
 * Defines wrappers for files and folders, a tree node that carries display strings, and a helper
 * that lists volumes. newGetDiskTree reads the volume subkey names under the current user's
 * Explorer MountPoints2 CPC\Volume registry key. It queries each volume's partition length and
 * serial through FSHelper.LogicalSizeDetect and collects them as myrec entries. Errors are written
 * to the main form's log instead of being thrown.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Management;
using System.Xml.Serialization;
using System.Threading;
using CommonLibrary;
using FileRecoveryWizard.Classes;
using Microsoft.Win32;
using FileRecoveryWizard.classes.FileSystem;
using System.Collections.Generic;

using Timer = System.Threading.Timer;

namespace FileRecoveryWizard
{
	#region FS
	internal class _File : FileSystemElement
	{
		private FileInfo _file = null;

		public _File()
		{
			Type = FileSystemType.File;
		}

		public FileInfo FileInfo
		{
			get { return _file; }
			set { _file = value; }
		}
	}

	internal class FileSystem
	{
		#region FileComparer
		private class FileComparer : IComparer<FileSystemElement>
		{
			public int Compare(FileSystemElement x, FileSystemElement y)
			{
				// Orders elements by their Type value alone, so files and folders group by kind
				// while names are never compared.
				return x.Type.CompareTo(y.Type);
			}
		}
		#endregion

		public List<myrec> newGetDiskTree()
		{
			List<myrec> x=new List<myrec>();
			try
			{
				string[] s;
				// If the key is absent, OpenSubKey yields null, so GetSubKeyNames throws. The
				// outer catch logs that and an empty list is returned.
				using (RegistryKey h = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\MountPoints2\CPC\Volume\"))
					s = h.GetSubKeyNames();
				foreach (string d in s)
				{
					 // This per-volume catch logs the error and skips only the failing volume, so
					 // the remaining volumes are still listed.
					 try
					{
						// The device path is \\.\Volume followed by the subkey name; a subkey
						// "{abc}" becomes \\.\Volume{abc}.
						FSHelper.PartitionInfo m = FSHelper.LogicalSizeDetect(@"\\.\" +"Volume"+ d);
						myrec temp=new myrec();
						temp.guid = string.Format("Volume{0}",d);
						temp.size= (long) m.PartitionLength;
						temp.serial = m.serial;
						x.Add(temp);
					}
					catch (Exception ex)
					{
						frmMain.myForm.mylog.CreateMessage(ex.Message, Log.LogType.error);
					}

				}

				}
			catch (Exception ex) { frmMain.myForm.mylog.CreateMessage(ex.Message, Log.LogType.error); }
			return x;
		}
		public struct myrec
		{
			public string guid;
			public long size;
			public UInt32 serial;
		}
	}

	internal class _Folder : FileSystemElement
	{
		private DirectoryInfo _dir = null;

		public _Folder()
		{
			Type = FileSystemType.Folder;
		}

		public DirectoryInfo DirInfo
		{
			get { return _dir; }
			set { _dir = value; }
		}
	}
	#endregion

	public class MyNode : _explorer.Tree.Node
	{
		public MyNode(string text) : base(text) { }
		public override string Text
		{
			get
			{
				return base.Text;
			}

			set
			{
				// Null or empty text is refused, so every node keeps a non-empty label.
				if (string.IsNullOrEmpty(value))
					throw new ArgumentNullException();

				base.Text = value;
			}
		}

		/// <summary>
		/// The display fields start as empty strings, not null, so readers can use them without a
		/// null check.
		/// </summary>
		private string _size = "";

		public string Size
		{
			get { return _size; }
			set { _size = value; }
		}
		private string _fs = "";

		public string FS
		{
			get { return _fs; }
			set { _fs = value; }
		}

		private string _start = "";

		public string Start
		{
			get { return _start; }
			set { _start = value; }
		}

		private string _label = "";
		public string Label
		{
			get { return _label; }
			set { _label = value; }
		}
	}
}
