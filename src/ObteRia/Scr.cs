using UnityEngine;
using System.Collections;

namespace ObteRia
{
	public class Scr : MonoBehaviour
	{
		#region Camera and screen operations.

		/// <summary>
		/// These initializers run when the type is first used. Reading cam and backCam here fills
		/// the caches through their getters.
		/// </summary>
		private static Camera _cam = cam;								// Main camera
		private static Camera _backCam = backCam;						// Background camera
		private static Resolution _origResolution = Screen.currentResolution;	// Desktop resolution
		public static bool settingInProgress = false;					// Resolution changing in progress

		/// <summary>
		/// Gets or sets the main camera using cache.
		/// </summary>
		public static Camera cam
		{
			get
			{
				// The cache is checked before the registry and only then before Camera.main.
				// Unity's null test also treats a destroyed camera as missing.
				if(_cam == null)
				{
					_cam = Reg.Get<Camera>("COMMON", "Camera");
					if(_cam == null)
					{
						_cam = Camera.main;
						// Stores the result even when Camera.main is null.
						Reg.Set("COMMON", "Camera", _cam);
					}
				}
				return _cam;
			}
			set
			{
				_cam = value;
				Reg.Set("COMMON", "Camera", _cam);
			}
		}

		/// <summary>
		/// Gets or sets the background camera using cache.
		/// </summary>
		public static Camera backCam
		{
			get
			{
				if(_backCam == null)
				{
					_backCam = Reg.Get<Camera>("COMMON", "BackCamera");
					if(_backCam == null)
					{
						// The background camera is looked up as a child named "Back Camera" of the
						// main camera. With no main camera there is none yet, and a later call looks
						// again.
						Camera c = cam;
						Transform cb = (c != null) ? (c.transform).FindChild("Back Camera") : null;
						if(cb != null)
							_backCam = cb.GetComponent<Camera>();
						Reg.Set("COMMON", "BackCamera", _backCam);
					}
				}
				return _backCam;
			}
			set
			{
				_backCam = value;
				Reg.Set("COMMON", "BackCamera", _backCam);
			}
		}

		/// <summary>
		/// Show info about screen and camera properties.
		/// </summary>
		/// <param name="prefix">Information prefix text</param>
		public static void Info(string prefix)
		{
			if(Stat.isDebug)
			{
				Resolution cr = Screen.currentResolution;
				string info = prefix + ". Screen: " + cr.width + "x" + cr.height + "x" + cr.refreshRate +
					". Window: " + Screen.width + "x" + Screen.height + ". Fullscreen = " + Screen.fullScreen;
				Camera c = cam;
				if(c != null)
				{
					Matrix4x4 m = c.projectionMatrix;
					// The ratio m[1,1]/m[0,0] equals the aspect the camera projects with. It is
					// 1.333 after ChangeRes.
					info += ". Camera scale: " + m[1,1] + " / " + m[0,0] + " = " + (m[1,1] / m[0,0]) +
						". Camera rect: " + c.rect + ". Screen rect: " + c.pixelRect;
				}
				Debug.Log(info);
			}
		}
		
		/// <summary>
		/// Safe change resolution.
		/// </summary>
		/// <param name="full">Full screen mode</param>
		/// <param name="asDesk">Use desktop resolution in full screen mode</param>
		/// <param name="wide">Save wide screen ratio</param>
		public static IEnumerator ChangeRes(bool full, bool asDesk, bool wide = true)
		{
			// Runs as a coroutine. settingInProgress makes calls that overlap before the frame
			// yield do nothing.
			Camera c = cam;

			if(!settingInProgress)
			{
				settingInProgress = true;
				Resolution currRes = Screen.currentResolution;
				Resolution newRes = currRes;
				string scrInfo = string.Empty;
				if(Stat.isDebug)
					Debug.Log("Request S: " + currRes.width + "x" + currRes.height + "x" + currRes.refreshRate +
					          "Full:" + full + " Desk:" + asDesk);

				float k;
				if(full)
				{
					if(asDesk)
					{
						newRes = _origResolution;
					}
					else
					{
						// These are checked in rising order, so the largest fitting height wins.
						// For example, a desktop height of 900 gives 768. Below 480 the current
						// height is kept.
						if(_origResolution.height >= 480)
							newRes.height = 480;
						if(_origResolution.height >= 600)
							newRes.height = 600;
						if(_origResolution.height >= 768)
							newRes.height = 768;
					}
					// In full screen the width follows the desktop aspect. For example, 768 at
					// 16:9 gives 1365.
					k = (float)_origResolution.width / (float)_origResolution.height;
				}
				else
				{
					// Find standard resolution.
					int height = WinAPI.DeskH();
					if(height > 480)
						newRes.height = 480;
					if(height > 600)
						newRes.height = 600;
					if(height > 768)
						newRes.height = 768;
					// In a window the picture is always 4:3. For example, 600 gives a width of
					// 800.
					k = 4.0f / 3.0f;
				}
				newRes.width = Mathf.RoundToInt(newRes.height * k);
				Screen.SetResolution(newRes.width, newRes.height, full);
				// Waits one frame so that Screen.currentResolution reflects the new mode before
				// the camera is adjusted.
				yield return null;
				
				if(c != null)
				{
					Matrix4x4 sclmat = c.projectionMatrix;
					Resolution res = Screen.currentResolution;
					// The window's own aspect: in a window currentResolution is the desktop's.
					k = (float)Screen.width / (float)Screen.height;
					Rect camRect = new Rect(0, 0, 1, 1);
					// Forces a 4:3 projection whatever the window aspect. The horizontal scale is
					// set to 3/4 of the vertical one.
					sclmat[0, 0] = sclmat[1, 1] * 0.75f;
					if(k > 4.0f / 3.0f)
					{
						scrInfo = "wide";
						if(backCam != null && !wide && full)
						{
							// Pillarbox width as a share of the screen. For example, 1080*4/3/1920
							// = 0.75, centred with 0.125 on each side.
							float camWidth = res.height * 4.0f / 3.0f / res.width;
							camRect = new Rect((1.0f - camWidth) / 2.0f, 0.0f, camWidth, 1.0f);
							backCam.enabled = true;
						}
					}
					else if(k == 4.0f / 3.0f)
					{
						scrInfo = "normal";
						if(backCam != null)
							backCam.enabled = false;
					}
					else
					{
						scrInfo = "narrow";
						if(backCam != null)
							backCam.enabled = false;
					}
					c.projectionMatrix = sclmat;
					c.rect = camRect;
				}
				Info("New view (detect as " + scrInfo + ")");

				settingInProgress = false;
			}
		}

		/// <summary>
		/// Get desktop resolution.
		/// </summary>
		/// <returns>desktop resolution</returns>
		public static Vector2 GetDesktopSize()
		{
			return new Vector2(_origResolution.width, _origResolution.height);
		}

		#endregion
	}
}
