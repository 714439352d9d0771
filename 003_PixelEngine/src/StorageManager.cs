/*
 * Gives the game file and directory access under the /Documents folder: every caller path is
 * combined with that root before it goes to System.IO. The availability flag is fixed, IsResolved
 * changes only when Reset clears it, and Update has no visible effect.
 */
using System.IO;
using PixelEngine;

namespace PixelEngine
{	
	public class StorageManager
	{
		public bool IsAvailable
		{
			get { return true; }
		}

		public bool IsResolved
		{
			get { return isResolved; }
		}
		
		bool isDisabled = false;
		/// <summary>
		/// True from construction; Reset turns it false and nothing here sets it back.
		/// </summary>
		bool isResolved = true;

		public StorageManager()
		{
		}

		public bool FileExists(string filename)
		{
                    return File.Exists(Path.Combine("/Documents", filename));
		}

		public void DeleteFile(string filename)
		{
                    File.Delete(Path.Combine("/Documents", filename));
		}
		
		public bool DirectoryExists(string path)
		{
                    return Directory.Exists(Path.Combine("/Documents", path));
		}
		
		public void CreateDirectory(string path)
		{
                    Directory.CreateDirectory(Path.Combine("/Documents", path));
		}
		
		public void DeleteDirectory(string path)
		{
                    // Directory.Delete without the recursive flag fails on a directory that still
                    // has entries.
                    Directory.Delete(Path.Combine("/Documents", path));
		}

		public string[] GetFileNames(string path)
		{
			return GetFileNames(path, "*");
		}
		
		/// <summary>
		/// Returns names only: each full path from GetFiles is cut to its last segment, so a file
		/// found as /Documents/saves/slot1.dat comes back as slot1.dat.
		/// </summary>
		public string[] GetFileNames(string path, string pattern)
		{
                    string[] names = Directory.GetFiles(Path.Combine("/Documents", path), pattern);
		    
		    if(names == null)
		    {
                         return new string[0];
                    }
		    else
		    {
			for(int i = 0; i < names.Length; i++)
			{
				names[i] = Path.GetFileName(names[i]);
			}
			
			return names;
		    }
		}

		public string[] GetDirectoryNames(string path)
		{
			return GetDirectoryNames(path, "*");
		}
		
		public string[] GetDirectoryNames(string path, string pattern)
		{
                    string[] names = Directory.GetDirectories(Path.Combine("/Documents", path), pattern);
		    
		    if(names == null)
		    {
                         return new string[0];
                    }
		    else
		    {
			for(int i = 0; i < names.Length; i++)
			{
				names[i] = Path.GetFileName(names[i]);
			}
			
			return names;
		    }
		}

		/// <summary>
		/// A read-only open fails if the file is absent. With truncate the file is created or
		/// emptied; otherwise OpenOrCreate keeps the existing bytes, so writing fewer bytes than
		/// before leaves the old tail in place.
		/// </summary>
		public Stream OpenSaveFile(string filename, bool readOnly, bool truncate)
		{
		    if(readOnly)
		    {
			return File.Open(Path.Combine("/Documents", filename), FileMode.Open, FileAccess.Read);
		    }
		    else
		    {
			if(truncate)
			{
                                return File.Open(Path.Combine("/Documents", filename), FileMode.Create);
                        }
			else
			{
                                return File.Open(Path.Combine("/Documents", filename), FileMode.OpenOrCreate);
                        }
                    }
		}

		public void Reset()
		{
			isResolved = false;
		}
		
		public void Update(float secondsElapsed)
		{
			if(isDisabled)
			{
			}
		}
	}
}
