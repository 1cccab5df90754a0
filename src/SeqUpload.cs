using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;

public class SeqUpload : MonoBehaviour 
{
	public static IEnumerator UploadLevel(string seqPath, string sebPath, string server, Text textObject = null)
	{
		// One four-character lowercase prefix is shared by both passes, so the two files of one
		// level get matching names on the server.
		string random = Path.GetRandomFileName().Substring(0, 4).ToLower();
		for (int i = 0; i < 2; i++) 
		{
			byte[] levelData = File.ReadAllBytes(seqPath);
			string fileName = random +"_" + Path.GetFileName(seqPath);
			
			WWWForm form = new WWWForm();
			form.AddField("action","upload");
			form.AddField("file", "file");
			form.AddBinaryData("file",levelData,fileName,"text/plain");
			
			WWW www = new WWW(server + "/uploads/upload.php", form);
			// A failed upload is logged and shown in textObject; the second file is then not sent.
			yield return www;
			string result;
			if (www.error != null)
			{
				result = "Error: " + www.error;
			}
			else
			{
				result ="Upload OK!";
			}
			www.Dispose();

			Debug.Log(result);
			if (textObject != null)
				textObject.text = result;
			if (result != "Upload OK!")
				yield break;
			// The loop runs twice (once if the first upload fails): the first pass sends seqPath, the second sebPath.
			seqPath = sebPath;
		}
	}

	public static IEnumerator UploadFile(string filePath, string fileName, string server)
	{
		byte[] levelData = File.ReadAllBytes(filePath);
		
		WWWForm form = new WWWForm();
		form.AddField("action","upload");
		form.AddField("file", "file");
		form.AddBinaryData("file",levelData,fileName,"text/plain");
		
		WWW www = new WWW(server + "/uploads/upload.php", form);
		yield return www;
		string result;
		if (www.error != null)
		{
			result = "Error: " + www.error;
		}
		else
		{
			result ="Upload OK!";
		}
		www.Dispose();
		
		Debug.Log(result);
		yield return null;
	}
}
