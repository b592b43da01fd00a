// Stand-in for the Windows desktop calls (window handle, foreground, window hook, desktop height,
// sound card check, wallpaper). It answers with plain values and keeps what it is told.
using System;
using UnityEngine;

public static class WinAPI
{
	public enum Style { Stretched }

	public static IntPtr app_hWnd;
	// What the game asked for, so a run or a test can show it.
	public static IntPtr foreground;
	public static bool hooked;
	public static string wallpaper;
	public static Style wallpaperStyle;

	// A process's window handle is its process id.
	public static IntPtr GetWindowByProcessID(int processId)
	{
		Debug.Log("WinAPI: window of process " + processId);
		return new IntPtr(processId);
	}

	public static void SetForeground(IntPtr hWnd)
	{
		foreground = hWnd;
		Debug.Log("WinAPI: foreground window " + hWnd);
	}

	public static void SetWindowHook(IntPtr hWnd)
	{
		hooked = true;
		Debug.Log("WinAPI: window hook set on " + hWnd);
	}

	public static void UnsetWindowHook()
	{
		hooked = false;
		Debug.Log("WinAPI: window hook removed");
	}

	// A sound card is always present.
	public static void CheckSoundCard()
	{
		Debug.Log("WinAPI: sound card present");
	}

	// The desktop height is the screen's current resolution.
	public static int DeskH()
	{
		return Screen.currentResolution.height;
	}

	public static void SetWallpaper(string path, Style style)
	{
		wallpaper = path;
		wallpaperStyle = style;
		Debug.Log("WinAPI: wallpaper " + path + " (" + style + ")");
	}
}
