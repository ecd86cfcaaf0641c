/*
 * Abstract base for platform file storage. Subclasses resolve paths and list, delete, write and
 * read files, reporting results through callbacks rather than return values. Each overload without
 * relativePath forwards an empty relativePath, which puts the file directly in the handler's root
 * folder. GetFileHandler chooses the implementation for the running platform.
 */
using BradaNo.Tools;
using SGF;
using System;
using System.IO;

public abstract class FileHandler
{
	/// <summary>
	/// Receives true when the operation completed and false when it failed.
	/// </summary>
	public delegate void OperationCompleteDelegate(bool success);

	#region Virtual/Abstract Methods

	public virtual void Initialize()
	{
	}

	public virtual void Terminate()
	{
	}

	public abstract string GetFullPath(string relativePath, string fileName);

	public string GetFullPath(string fileName)
	{
		return GetFullPath(string.Empty, fileName);
	}

	public abstract void GetFiles(string relativePath, string searchPattern, Action<string[]> onComplete);

	public abstract void DeleteFile(string relativePath, string fileName, OperationCompleteDelegate onComplete = null);

	public void DeleteFile(string fileName, OperationCompleteDelegate onComplete = null)
	{
		DeleteFile(string.Empty, fileName, onComplete);
	}

	public abstract void WriteStreamToFile(MemoryStream stream, string relativePath, string fileName, OperationCompleteDelegate onComplete = null);

	public void WriteStreamToFile(MemoryStream stream, string fileName, OperationCompleteDelegate onComplete = null)
	{
		WriteStreamToFile(stream, string.Empty, fileName, onComplete);
	}

	public abstract void ReadFileToStream(string relativePath, string fileName, Action<MemoryStream> onComplete);

	public void ReadFileToStream(string fileName, Action<MemoryStream> onComplete)
	{
		ReadFileToStream(string.Empty, fileName, onComplete);
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Desktop platforms and Android both get a FileHandlerDesktop. Any other platform logs an
	/// error and returns null, so callers must check the result.
	/// </summary>
	public static FileHandler GetFileHandler()
	{
		UnityEngine.RuntimePlatform platform = UnityEngine.Application.platform;

		if (platform.IsDesktop() == true || platform == UnityEngine.RuntimePlatform.Android)
		{
			return new FileHandlerDesktop();
		}
		else
		{
			Debuger.LogError($"Unsupported platform: {platform}");
			return null;
		}
	}

	#endregion
}
