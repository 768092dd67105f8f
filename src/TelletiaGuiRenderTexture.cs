/*
 * Shows a RenderTexture fitted inside a UI area, optionally over a full-screen colour and
 * background, and can send a message when the image or area is clicked. The draw rectangle
 * computed in each OnGUI is exposed through imageScreenRectangle. OnGUI flags the end of a fadeFX
 * fade, and Update disables the component after a fade out.
 */
using UnityEngine;

	[AddComponentMenu("Telletia/GUI/Gui RenderTexture")]
	[ExecuteInEditMode]
	public class TelletiaGuiRenderTexture : MonoBehaviour 
	{
		
		public int guiDepth = 0;

		public bool useBackground = false;
		public Texture background;
		public Color backgroundColor = Color.black;
		public ScaleMode imageScaleMode = ScaleMode.ScaleToFit;
		public ScaleMode scaleMode = ScaleMode.ScaleToFit;
		
		private Texture2D backgroundTex;
		
		public RenderTexture image;
		
		public TelletiaUiRect area;

		public TelletiaGuiColorFx fadeFX;
		private bool isFading = false;
		private bool disableAfterFading = false;
		private bool fadingDone = false;

		private Rect newScreenRect = new Rect();
		/// <summary>
		/// Holds the last rectangle drawn and keeps its old value while image is null or the
		/// component is disabled.
		/// </summary>
		public Rect imageScreenRectangle
		{get {return newScreenRect;}}
		
		public TelletiaUiManager uiManager = null;

		public bool sendMessageOnClick = false;
		public SendMessageObject message;

		// Use this for initialization
		void Start () 
		{
			backgroundTex = new Texture2D(1,1,TextureFormat.ARGB32,false);
			backgroundTex.SetPixel(0,0,backgroundColor);
			backgroundTex.Apply();

			// Clears colour and depth of image to transparent before anything is rendered into it;
			// the active target is left pointing at image.
			RenderTexture.active = image;
			GL.Clear(true, true, Color.clear);
		}
		
		
		public bool interceptMouseEvent = true;
		
		void OnGUI ()
		{
			GUI.depth = guiDepth;

			if (isFading)
			{
				fadingDone = fadeFX.processFade();
			}
			
			// The background texture is drawn only when useBackground is set; it uses scaleMode,
			// while the image uses imageScaleMode.
			if (useBackground)
			{
				Rect respectAreaView = new Rect(0,0, Screen.width, Screen.height);
			
				GUI.DrawTexture(respectAreaView, backgroundTex,ScaleMode.StretchToFill);
			
				if (background != null)
					GUI.DrawTexture(respectAreaView, background, scaleMode);
			}

			if (uiManager != null)
				uiManager.setUiMatrix();

			if (image != null)
			{
				Rect uiAreaView = area.uiRect;
				newScreenRect = TelletiaUiRect.getFitRect(new Vector2(image.width, image.height), uiAreaView);
				GUI.DrawTexture(newScreenRect, image, imageScaleMode);
				
				if (sendMessageOnClick)
				{
					if (GUI.Button(newScreenRect,string.Empty, GUIStyle.none))
					{
						Debug.Log("Send Message");
						message.Send();
					}

				}
			}
			else
			{
				// Without an image, the whole area becomes the click target.
				if (sendMessageOnClick)
				{
					if (GUI.Button(area.uiRect,string.Empty, GUIStyle.none))
					{
						Debug.Log("Send Message");
						message.Send();
					}
				}
			}
			// The matrix is reset so that the full-screen blocker below is in screen pixels, not
			// in the scaled UI space.
			GUI.matrix = Matrix4x4.identity;

			if (interceptMouseEvent)
			{
				GUI.Button(new Rect(0,0,Screen.width, Screen.height),string.Empty, GUIStyle.none);
			}
		}

		public void Show()
		{
			this.enabled = true;
		}
		public void Hide()
		{
			this.enabled = false;
		}
		
		/// <summary>
		/// fade - Out or in
		/// </summary>
		public void FadeIn()
		{
			this.enabled = true;
			disableAfterFading = false;

			fadeFX.FadeToStart();
			isFading = true;
			fadingDone = false;
		}
		
		public void FadeOut()
		{
			fadeFX.FadeToEnd();
			isFading = true;
			disableAfterFading = true;
			fadingDone = false;
		}
		

		void Update()
		{
			if (isFading && fadingDone)
			{
				isFading = false;
			
				if (disableAfterFading)
				{
					this.enabled = false;
				}
			}
			
		}
		
	}
