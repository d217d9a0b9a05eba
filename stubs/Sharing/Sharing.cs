// Stand-in for the sharing plug-in and the OS share sheet and e-mail composer: the screenshot is a blank PNG file, the sheet and composer log what they get.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

public class Sharing
{

	public static Sharing Instance
	{
		get { return Singleton<Sharing>.Instance; }
	}

	/// <summary>The cameras whose pictures make the screenshot, back to front.</summary>
	public static List<Camera> screenshotCameras;

	/// <summary>
	/// Writes the screenshot at the end of the frame, calling before and after around each
	/// camera's render. A width or height of 0 takes the screen's. Nothing is drawn here, so the
	/// picture is blank.
	/// </summary>
	public static IEnumerator CaptureScreenshot(Action<Camera> before, Action<Camera> after, string path, int width, int height)
	{
		File.Delete(path);
		yield return new WaitForEndOfFrame();
		if (screenshotCameras != null)
		{
			foreach (Camera camera in screenshotCameras)
			{
				before(camera);
				camera.Render();
				after(camera);
			}
		}
		width = width > 0 ? width : Screen.width;
		height = height > 0 ? height : Screen.height;
		File.WriteAllBytes(path, BlankPng(width, height));
		Debug.Log("Sharing stand-in: screenshot " + width + "x" + height + " written to " + path);
	}

	/// <summary>Runs action once the file at path exists.</summary>
	public static IEnumerator actionWithScreenshot(Action action, string path)
	{
		while (!File.Exists(path))
		{
			yield return null;
		}
		action();
	}

	public void ShareActivity(string message, string subject, string url, string hashtag, string imagePath, string mimeType)
	{
		Debug.Log("Share sheet stand-in: message \"" + message + "\", subject \"" + subject + "\", url " + (url ?? "none") + ", hashtag " + hashtag + ", file " + imagePath + " (" + mimeType + ")");
	}

	public void ShareEmail(string body, string attachmentPath, string subject, string recipient)
	{
		Debug.Log("E-mail stand-in: to " + recipient + ", subject \"" + subject + "\", attachment " + (attachmentPath ?? "none") + ", body:\n" + body);
	}

	/// <summary>A black RGB picture in PNG form.</summary>
	private static byte[] BlankPng(int width, int height)
	{
		MemoryStream pixels = new MemoryStream();
		using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
		{
			byte[] row = new byte[1 + width * 3];
			for (int y = 0; y < height; y++)
			{
				zlib.Write(row, 0, row.Length);
			}
		}
		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
		byte[] header = new byte[13];
		BigEndian(header, 0, (uint)width);
		BigEndian(header, 4, (uint)height);
		header[8] = 8;
		header[9] = 2;
		Chunk(png, "IHDR", header);
		Chunk(png, "IDAT", pixels.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	private static void Chunk(MemoryStream png, string type, byte[] data)
	{
		byte[] body = new byte[4 + data.Length];
		for (int i = 0; i < 4; i++)
		{
			body[i] = (byte)type[i];
		}
		Array.Copy(data, 0, body, 4, data.Length);
		byte[] word = new byte[4];
		BigEndian(word, 0, (uint)data.Length);
		png.Write(word, 0, 4);
		png.Write(body, 0, body.Length);
		BigEndian(word, 0, Crc32(body));
		png.Write(word, 0, 4);
	}

	private static uint Crc32(byte[] bytes)
	{
		uint crc = 0xFFFFFFFF;
		foreach (byte b in bytes)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++)
			{
				crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
		}
		return ~crc;
	}

	private static void BigEndian(byte[] buffer, int offset, uint value)
	{
		buffer[offset] = (byte)(value >> 24);
		buffer[offset + 1] = (byte)(value >> 16);
		buffer[offset + 2] = (byte)(value >> 8);
		buffer[offset + 3] = (byte)value;
	}
}
