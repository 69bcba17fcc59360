/*
 * Wraps a FileInfo with a GUIContent showing its file name, optionally with an image, and draws it
 * as an IMGUI button or label.
 */
using UnityEngine;
using System.IO;

public class FileInformation
{
	public FileInfo fi;
	public GUIContent gc;
	
	public FileInformation(FileInfo f)
	{
		fi=f;
		gc = new GUIContent(fi.Name);
	}
	public FileInformation(FileInfo f,Texture2D img)
	{
		fi=f;
		gc = new GUIContent(fi.Name,img);
	}
	public bool button()
	{
		return GUILayout.Button(gc);
	}
	public void label()
	{
		GUILayout.Label(gc);
	}
	public bool button(GUIStyle gs)
	{
		return GUILayout.Button(gc,gs);
	}
	public void label(GUIStyle gs)
	{
		GUILayout.Label(gc,gs);
	}
}
