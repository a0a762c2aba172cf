/*
 * Saves a screenshot when its UIObjectButton is pressed: Start wires Capture as the button
 * callback, Capture starts a white flash and writes the image, SaveToGallery waits for the file
 * then has Android scan it, and the flash resets the button when done.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class CaptureScreen : MonoBehaviour
{
	void Start ()
	{
		UIObjectButton ui = this.gameObject.GetComponent<UIObjectButton> ();
		ui.SetOneTimeActive (true);
		ui.SetCallBack (this.Capture, null);
	}
	
	private SpriteRenderer CreateEffect ()
	{
		Texture2D tex = new Texture2D (1, 1);
		tex.SetPixel (0, 0, Color.white);
		tex.Apply ();
		
		GameObject obj = new GameObject ("capture_effect");
		SpriteRenderer renderer = obj.AddComponent<SpriteRenderer> ();
		renderer.sprite = Sprite.Create (tex, new Rect (0.0f, 0.0f, 1.0f, 1.0f), new Vector2 (0.5f, 0.5f));
		obj.transform.position = new Vector3 (0.0f, 0.0f, -1499.0f);
		
		// A 1x1 sprite at the default 100 pixels per unit is 0.01 units, and an orthographic view
		// is 2*orthographicSize high, so scaling by 200*size fills the height and the aspect ratio
		// scales the width.
		float orth_size = Camera.main.orthographicSize;
		float w = 200.0f * orth_size * Screen.width / Screen.height;
		float h = 200.0f * orth_size;
		
		obj.transform.localScale = new Vector3 (w, h, obj.transform.localScale.z);
		
		return renderer;
	}
	
	protected IEnumerator TakeEffect ()
	{
		yield return new WaitForEndOfFrame ();
		
		SpriteRenderer sp = CreateEffect ();
		sp.material.color = new Color (1, 1, 1, 1);
		while (true) {
			Color c = sp.material.color;
			// Alpha drops by frame time, so the flash fades over about one second.
			c.a -= Time.deltaTime;
			if (c.a < 0.0f)
				c.a = 0.0f;
			sp.material.color = c;
			
			if (c.a == 0.0f)
				break;
			
			yield return new WaitForEndOfFrame ();
		}
		
		Destroy (sp.sprite.texture);
		Destroy (sp.material);
		Destroy (sp.gameObject);
		
		UIObjectButton ui = this.gameObject.GetComponent<UIObjectButton> ();
		ui.DoReset ();
	}
	
	public void Capture (object[] args)
	{
		// for effect
		StartCoroutine (TakeEffect ());

		string folder_path = string.Empty;
		string folder_directory = string.Empty;
		// The timestamp to the second gives each capture its own name.
		string file_name = string.Format ("slave{0}.png", System.DateTime.Now.ToString ("yyyyMMddHHmmss"));

		folder_path = "../../../../Pictures/SlaveScreenshot";
		// folder_directory is the same relative folder resolved against persistentDataPath; it is
		// where SaveToGallery waits for the file.
		folder_directory = Application.persistentDataPath + "/" + folder_path;
		capture (folder_path, folder_directory, file_name);
	}

	private void capture (string folderPath, string folderDirectory, string name)
	{
		if (!Directory.Exists(folderDirectory)) {
			Directory.CreateDirectory (folderDirectory);
		}
		Application.CaptureScreenshot (string.Format ("{0}/{1}", folderPath, name));
		string path = folderDirectory + "/" + name;

		// wait till saving done
		StartCoroutine ("SaveToGallery", path);
	}

	private IEnumerator SaveToGallery (string path)
	{
		// The screenshot is written after this frame, so the file is polled every half second; if
		// it never appears the loop keeps waiting.
		while (!File.Exists (path)) {
			yield return new WaitForSeconds (0.5f);
		}

		AndroidJavaClass classPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject objActivity = classPlayer.GetStatic<AndroidJavaObject> ("currentActivity");

		AndroidJavaClass classUri = new AndroidJavaClass ("android.net.Uri");
		AndroidJavaObject fileObject = new AndroidJavaObject ("java.io.File", path);
		// The media scanner broadcast makes the Android gallery list the new file.
		AndroidJavaObject objIntent = new AndroidJavaObject ("android.content.Intent", "android.intent.action.MEDIA_SCANNER_SCAN_FILE", classUri.CallStatic<AndroidJavaObject> ("fromFile", fileObject));
		objActivity.Call ("sendBroadcast", objIntent);
		Pritaza.Native.Toast("Save To Photos");
	}

	public static string GetiPhoneDocumentsPath ()
	{
        // Drops the last five characters and then the final path segment, so "/x/y/Documents"
        // becomes "/x/y" before the folder is appended.
        string path = Application.persistentDataPath.Substring (0, Application.persistentDataPath.Length - 5);
		path = path.Substring (0, path.LastIndexOf ('/'));
		return path + "/Documents/SlaveScreenShot";
	}
}
