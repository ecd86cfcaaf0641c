/*
 * Stores files under a fixed subfolder of Unity's persistent data path, with backslashes in that
 * path turned into forward slashes. Every operation runs synchronously and calls its callback
 * before returning, passing false, null or an empty array on failure. The public methods build
 * paths with GetFullPath and go through CheckFileAccess, CreateDirectory and GetFileStream, which
 * log and swallow a listed set of exceptions. Those lists match by exact type, so a subclass of a
 * listed exception is rethrown, for example FileNotFoundException where only IOException is named.
 */
using BradaNo.Tools;
using SGF;
using System;
using System.IO;
using System.Security;
using UnityEngine;

public class FileHandlerAndroid : FileHandler
{
	#region Constructors

	public FileHandlerAndroid()
	{
	}

	#endregion

	#region Prvate Fields

	/// <summary>
	/// Computed once, on first use of the class. It ends with a slash so that relative paths can be
	/// appended directly.
	/// </summary>
	private static readonly string persistentFolderPath = Application.persistentDataPath.Replace('\\', '/') + "/Road Rash/";

	#endregion

	#region Private Methods

	/// <summary>
	/// Plain concatenation with no separator added: relativePath "Saves/" and fileName "a.dat" give
	/// root + "Saves/a.dat". A non-empty relativePath must therefore end with a slash.
	/// </summary>
	public override string GetFullPath(string relativePath, string fileName)
	{
		return persistentFolderPath + relativePath + fileName;
	}

	/// <summary>
	/// Reports whether path can be used for the requested access. An existing read-only file has
	/// that attribute cleared before the access is judged.
	/// </summary>
	private bool CheckFileAccess(string path, FileAccess fileAccess)
	{
		try
		{
			FileInfo fileInfo = new FileInfo(path);

			if (fileInfo.Exists == true && fileInfo.IsReadOnly == true)
			{
				fileInfo.IsReadOnly = false;
			}

			switch (fileAccess)
			{
				// Read needs the file to exist. Write also accepts a missing file, because
				// FileMode.Create will make it.
				case FileAccess.Read:
					return fileInfo.Exists;
				case FileAccess.Write:
					return !(fileInfo.Exists == true && fileInfo.IsReadOnly == true);
				case FileAccess.ReadWrite:
					return fileInfo.Exists == true && !(fileInfo.IsReadOnly == true);
				default:
					Debuger.LogError($"Unimplemented {fileAccess.GetType()}: {fileAccess}");
					return false;
			}
		}
		catch (Exception exception)
		{
			Type exceptionType = exception.GetType();

			if (exceptionType == typeof(UnauthorizedAccessException) || exceptionType == typeof(SecurityException) || exceptionType == typeof(IOException))
			{
				Debuger.LogError("Failed to access file: " + path + "\n\n" + exception);
			}
			else
			{
				throw;
			}

			return false;
		}
	}

	/// <summary>
	/// Always calls onComplete: with an empty array when the directory is absent or listing fails,
	/// otherwise with bare file names.
	/// </summary>
	public override void GetFiles(string relativePath, string searchPattern, Action<string[]> onComplete)
	{
		string[] fileNames = new string[0];
		string directoryPath = persistentFolderPath + relativePath;

		if (Directory.Exists(directoryPath) == false)
		{
			onComplete(fileNames);
			return;
		}

		try
		{
			// The pattern gets a leading wildcard, so ".sav" becomes "*.sav" and matches any name
			// ending that way.
			fileNames = Directory.GetFiles(directoryPath, "*" + searchPattern);
		}
		catch (Exception exception)
		{
			Type exceptionType = exception.GetType();

			if (exceptionType == typeof(IOException) || exceptionType == typeof(UnauthorizedAccessException) || exceptionType == typeof(ArgumentException)
				|| exceptionType == typeof(ArgumentNullException) || exceptionType == typeof(PathTooLongException) || exceptionType == typeof(DirectoryNotFoundException))
			{
				Debuger.LogError("Failed to get files in directory: " + directoryPath + "\n\n" + exception);
				onComplete(fileNames);
			}
			else
			{
				throw;
			}

			return;
		}

		// Strips the directory prefix from each result: directory root + "Saves/" and file root +
		// "Saves/slot1.sav" leave "slot1.sav". If relativePath has no trailing slash, each name
		// keeps a leading separator.
		for (int fileNameIndex = 0; fileNameIndex < fileNames.Length; ++fileNameIndex)
		{
			fileNames[fileNameIndex] = fileNames[fileNameIndex].Substring(directoryPath.Length);
		}

		onComplete(fileNames);
	}

	public override void DeleteFile(string relativePath, string fileName, OperationCompleteDelegate onComplete = null)
	{
		string filePath = GetFullPath(relativePath, fileName);

		// A missing file only logs a warning. File.Delete does not throw for a nonexistent file,
		// so the callback still gets true. A missing directory raises DirectoryNotFoundException,
		// which gives false.
		if (File.Exists(filePath) == false)
		{
			Debuger.LogWarning("Attempting to delete a file that doesn't exist or is inaccessible: " + filePath);
		}

		try
		{
			File.Delete(filePath);
		}
		catch (Exception exception)
		{
			Type exceptionType = exception.GetType();

			if (exceptionType == typeof(ArgumentException) || exceptionType == typeof(ArgumentNullException) || exceptionType == typeof(DirectoryNotFoundException)
				|| exceptionType == typeof(IOException) || exceptionType == typeof(NotSupportedException) || exceptionType == typeof(PathTooLongException)
				|| exceptionType == typeof(UnauthorizedAccessException))
			{
				Debuger.LogError("Failed to delete file: " + filePath + "\n\n" + exception);

				if (onComplete != null)
				{
					onComplete(false);
				}
			}
			else
			{
				throw;
			}

			return;
		}

		if (onComplete != null)
		{
			onComplete(true);
		}
	}

	/// <summary>
	/// The steps run in order: ensure the directory exists, check write access, open with
	/// FileMode.Create (truncating an existing file), then copy. The first step that fails reports
	/// false.
	/// </summary>
	public override void WriteStreamToFile(MemoryStream stream, string relativePath, string fileName, OperationCompleteDelegate onComplete = null)
	{
		if (CreateDirectory(persistentFolderPath + relativePath) == false)
		{
			if (onComplete != null)
			{
				onComplete(false);
			}

			return;
		}

		string filePath = GetFullPath(relativePath, fileName);

		if (CheckFileAccess(filePath, FileAccess.Write) == false)
		{
			if (onComplete != null)
			{
				onComplete(false);
			}

			return;
		}

		// GetFileStream returns null on failure. A using block accepts null and skips disposal.
		using (FileStream fileStream = GetFileStream(filePath, FileMode.Create))
		{
			if (fileStream == null)
			{
				if (onComplete != null)
				{
					onComplete(false);
				}

				return;
			}

			try
			{
				// MemoryStream.WriteTo copies the whole buffer regardless of the stream's
				// Position.
				stream.WriteTo(fileStream);
			}
			catch (Exception exception)
			{
				Type exceptionType = exception.GetType();

				if (exceptionType == typeof(ArgumentNullException) || exceptionType == typeof(ArgumentException) || exceptionType == typeof(ArgumentOutOfRangeException)
					|| exceptionType == typeof(IOException) || exceptionType == typeof(ObjectDisposedException) || exceptionType == typeof(NotSupportedException))
				{
					Debuger.LogError("Failed to copy MemoryStream to FileStream at path: " + filePath + "\n\n" + exception);

					if (onComplete != null)
					{
						onComplete(false);
					}
				}
				else
				{
					throw;
				}

				return;
			}
		}

		// Reached only after the using block has closed the file, so the data is flushed before
		// success is reported.
		if (onComplete != null)
		{
			onComplete(true);
		}
	}

	/// <summary>
	/// onComplete must not be null. It receives null on any failure, or a new MemoryStream over the
	/// file's bytes, positioned at the start.
	/// </summary>
	public override void ReadFileToStream(string relativePath, string fileName, Action<MemoryStream> onComplete)
	{
		string filePath = GetFullPath(relativePath, fileName);

		if (CheckFileAccess(filePath, FileAccess.Read) == false)
		{
			onComplete(null);
			return;
		}

		using (FileStream fileStream = GetFileStream(filePath, FileMode.Open))
		{
			if (fileStream == null)
			{
				onComplete(null);
			}
			else
			{
				int bytesToRead = (int)fileStream.Length;
				byte[] bytes = new byte[bytesToRead];

				try
				{
					// This catch clause also handles subclasses of IOException, unlike the
					// exact-type comparisons elsewhere in this class.
					fileStream.Read(bytes, 0, bytesToRead);
				}
				catch (IOException exception)
				{
					Debuger.LogError("Failed to read FileStream at path: " + filePath + "\n\n" + exception);
					onComplete(null);
					return;
				}

				onComplete(new MemoryStream(bytes));
			}
		}
	}

	/// <summary>
	/// Returns true if the directory already exists or was just created. A listed exception is
	/// logged and gives false.
	/// </summary>
	private bool CreateDirectory(string path)
	{
		if (Directory.Exists(path) == true)
		{
			return true;
		}
		else
		{
			try
			{
				Directory.CreateDirectory(path);
				return true;
			}
			catch (Exception exception)
			{
				Type exceptionType = exception.GetType();

				if (exceptionType == typeof(IOException) || exceptionType == typeof(UnauthorizedAccessException) || exceptionType == typeof(ArgumentException) ||
					exceptionType == typeof(ArgumentNullException) || exceptionType == typeof(PathTooLongException) || exceptionType == typeof(DirectoryNotFoundException) ||
					exceptionType == typeof(NotSupportedException))
				{
					Debuger.LogError("Failed to create directory: " + path + "\n\n" + exception);
				}
				else
				{
					throw;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Opens path in fileMode. A listed exception is logged and gives null, which every caller
	/// treats as failure.
	/// </summary>
	private FileStream GetFileStream(string path, FileMode fileMode)
	{
		try
		{
			return new FileStream(path, fileMode);
		}
		catch (Exception exception)
		{
			Type exceptionType = exception.GetType();

			if (exceptionType == typeof(ArgumentException) || exceptionType == typeof(NotSupportedException) || exceptionType == typeof(ArgumentNullException) ||
				exceptionType == typeof(SecurityException) || exceptionType == typeof(FileNotFoundException) || exceptionType == typeof(IOException) ||
				exceptionType == typeof(UnauthorizedAccessException) ||
				exceptionType == typeof(DirectoryNotFoundException) || exceptionType == typeof(PathTooLongException) || exceptionType == typeof(ArgumentOutOfRangeException))
			{
				Debuger.LogError("Failed to create FileStream at path: " + path + "\n\n" + exception);
			}
			else
			{
				throw;
			}
		}

		return null;
	}

	#endregion
}
