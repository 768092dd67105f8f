/*
 * Draws a text asset inside a UI area and scrolls it when it is taller than the area, with
 * optional backgrounds, a blinking or fading colour from fadeFX and a click message. OnEnable
 * reloads the text and restarts the colour. OnGUI lays out the text, optionally at native
 * resolution with a rescaled font. Update ends fades and turns a single-finger drag over the area
 * into scrolling, using the touches kept from the previous frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

	[AddComponentMenu("Telletia/GUI/Gui Text")]
	public class TelletiaGuiText : MonoBehaviour
	{
		
		public int guiDepth = 0;

		/// <summary>
		/// Rewritten from the Text asset on each enable, so a value set from code is lost when the
		/// component is re-enabled.
		/// </summary>
		[HideInInspector]
		public string stringText = string.Empty;
		public GUISkin skin;
		public string useStyle = "Box";
		public bool useBackground = false;
		public Texture background;
		public Color backgroundColor = Color.black;
		public ScaleMode imageScaleMode = ScaleMode.ScaleToFit;


		public Color textBackgroundColor = Color.black;
		public ScaleMode textImageScaleMode = ScaleMode.ScaleToFit;
		public bool useTextBackground = false;
		public Texture textBackground;

		private Texture2D backgroundTex;
		private Texture2D textBackgroundTex;

		public TextAsset Text;

		public TelletiaUiRect area;

		// redimensionne la zone de texte sur l'ui
		public bool autoFitWidth = false;
		public bool autoFitHeight = false;

		public bool useNativeResolutionTextRendering = false;
		public bool useFixFontSize = false;
		public bool useInchUnit = false;

		// valeur pour un font 12 dans un document Word
		private float pointFontToInch = 0.013888889f;


		public Limit fontSizeRange = new Limit(1f, 100f);

		public RectOffset scrollbarMargin;

		public bool isBlinking = false;
		private bool isBlinkingPreviousValue = false;
		public TelletiaGuiColorFx fadeFX;
		private bool isFading = false;
		private bool disableAfterFading = false;
		
		public TelletiaUiManager uiManager = null;
		
		public bool sendMessageOnClick = false;
		public SendMessageObject message;

		// Use this for initialization
		void Start () 
		{
			backgroundTex = new Texture2D(1,1,TextureFormat.ARGB32,false);
			backgroundTex.SetPixel(0,0,backgroundColor);
			backgroundTex.Apply();

			textBackgroundTex = new Texture2D(1,1,TextureFormat.ARGB32,false);
			textBackgroundTex.SetPixel(0,0,textBackgroundColor);
			textBackgroundTex.Apply();

			previousTouches = new List<Touch>();
		}

		
		void OnEnable()
		{
			LoadTextAsset();

			isBlinkingPreviousValue = isBlinking;
			// The colour starts from endColor towards startColor, so both blinking and fading
			// begin with an appearing leg.
			fadeFX.FadeToStart();
		}

		public void LoadTextAsset()
		{
		 	stringText = string.Empty;
			if (Text != null)
				stringText = Text.text;
		}

		public bool interceptMouseEvent = true;
		
		private Vector2 scrollPosition = new Vector2();
		private bool usedScroll = false;

		// on stocke la derniere info de touch pour voir s'il n'y a pas un double touch
		private List<Touch> previousTouches;

		private bool fadingDone = false;
		
		/// <summary>
		/// OnGUIComponent - Draw the text
		/// </summary>
		void OnGUI ()
		{
			GUI.depth = guiDepth;
			if (skin != null)
				GUI.skin = skin;

			if (isFading)
			{
				fadingDone = fadeFX.processFade();
			}
			
			if (useBackground)
			{
				Rect respectAreaView = new Rect(0,0, Screen.width, Screen.height);
				
				GUI.DrawTexture(respectAreaView, backgroundTex,ScaleMode.StretchToFill);
				
				if (background != null)
					GUI.DrawTexture(respectAreaView, background, imageScaleMode);
			}

			// on met a jour l'echelle de la zone d'affichage par rapport a la zone de l'ecran
			// uniquement s'il y a un UIManager attache
			// on donne la taille d'affichage par rapport a la taille de l'ecran
			
			if (uiManager != null)
				uiManager.setUiMatrix();// on change la matrice des GUI pour rendre le changement applicable

			// The area size is overwritten every frame while auto fit is on, so inspector values
			// for that axis are ignored.
			if (autoFitWidth && uiManager != null)
				area.size.x = uiManager.ScaledScreenSize.x;
			
			
			if (autoFitHeight && uiManager != null)
				area.size.y = uiManager.ScaledScreenSize.y;

			// traitement du blinking
			if (isBlinking || isBlinkingPreviousValue)
			{
				// processBlink returns true only when a leg from endColor back to startColor ends.
				// After isBlinking is cleared, the blink therefore runs on until it is back at
				// startColor and only then stops.
				if (fadeFX.processBlink() && !isBlinking)
				{
					isBlinkingPreviousValue = false;
				}
				if (isBlinking) isBlinkingPreviousValue = true;
			}

			Rect uiAreaViewport = area.uiRect;


			// HTML effect
			if (useTextBackground)
			{
				GUI.DrawTexture(uiAreaViewport, textBackgroundTex,ScaleMode.StretchToFill);
				
				if (textBackground != null)
					GUI.DrawTexture(uiAreaViewport, textBackground, textImageScaleMode);
			}
				
			
			// The skin style is copied so that the font size changes below do not alter the shared
			// skin style.
			GUIStyle textStyle = new GUIStyle(GUI.skin.FindStyle(useStyle));
			
			
			if (useNativeResolutionTextRendering && uiManager != null)
			{
				// The text is laid out in native pixels under an identity matrix, so the font is
				// drawn at screen resolution.
				Rect nativeUiAreaViewport = uiManager.mapToNativeCoord(area).uiRect;

				// save and reset GUI matrix
				Matrix4x4 oldGuiMatrix = GUI.matrix;
				GUI.matrix = Matrix4x4.identity;

				// rescale font size
				if (!useFixFontSize) 
				{
					if (useInchUnit)
					{
						// In inch mode, fontSizeRange receives the size in inches, and the result
						// is converted back using pointFontToInch, which is 1/72. For example,
						// fontSize 24 at ScaleFactor.y 2 gives 48 points, or about 0.667 inches.
						textStyle.fontSize = Mathf.FloorToInt(fontSizeRange.Clamp(uiManager.ScaleFactor.y * textStyle.fontSize * pointFontToInch) / pointFontToInch);
					}
					else
					{
						// Here the range receives points directly, so 24 at ScaleFactor.y 2 passes
						// 48.
						textStyle.fontSize = Mathf.FloorToInt(fontSizeRange.Clamp(uiManager.ScaleFactor.y * textStyle.fontSize));
					}
				}
				// take into account scrool bar
				float totalHeight = textStyle.CalcHeight(new GUIContent(stringText), nativeUiAreaViewport.width);
				Rect areaReferential;
				if (totalHeight > nativeUiAreaViewport.height)
				{
					// On overflow, the content is narrowed by scrollbarMargin and its height is
					// measured again, since wrapping at the narrower width can add lines.
					areaReferential = scrollbarMargin.Remove(new Rect(0,0, nativeUiAreaViewport.width, totalHeight));
					
					totalHeight = textStyle.CalcHeight(new GUIContent(stringText), areaReferential.width);
					areaReferential.height = totalHeight;
					
					usedScroll = true;
					scrollPosition = GUI.BeginScrollView(nativeUiAreaViewport, scrollPosition, areaReferential);
					GUI.Label(areaReferential, stringText, textStyle);
					GUI.EndScrollView();
				}
				else
				{
					usedScroll = false;
					GUI.Label(nativeUiAreaViewport, stringText, textStyle);
				}
				
				// reset back old GUI matrix
				GUI.matrix = oldGuiMatrix;
			}
			else
			{
				// native resolution rendering not used
				float totalHeight = textStyle.CalcHeight(new GUIContent(stringText), uiAreaViewport.width);
				Rect areaReferential;
				// Same overflow handling as the native path, but in the scaled UI coordinates.
				if (totalHeight > uiAreaViewport.height)
				{
					areaReferential = scrollbarMargin.Remove(new Rect(0,0, uiAreaViewport.width, totalHeight));
					
					totalHeight = textStyle.CalcHeight(new GUIContent(stringText), areaReferential.width);
					areaReferential.height = totalHeight;
					
					usedScroll = true;
					scrollPosition = GUI.BeginScrollView(uiAreaViewport, scrollPosition, areaReferential);
					GUI.Label(areaReferential, stringText, textStyle);
					GUI.EndScrollView();
				}
				else
				{
					usedScroll = false;
					GUI.Label(uiAreaViewport, stringText, textStyle);
				}
			}
			
			
			if (sendMessageOnClick)
			{
				// The click target uses the scaled UI rectangle even when the text was drawn in
				// native pixels.
				if (GUI.Button(uiAreaViewport,string.Empty, GUIStyle.none))
				{
					Debug.Log("Send Message");
					message.Send();
				}
			}
			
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
		
		/// <summary>
		/// Fades out.
		/// </summary>
		public void FadeOut()
		{
			fadeFX.FadeToEnd();
			isFading = true;
			disableAfterFading = true;
			fadingDone = false;
		}
		

		void Update()
		{
			// Fade completion is flagged in OnGUI and acted on here; the component is disabled
			// only after a fade out.
			if (isFading && fadingDone)
			{
				isFading = false;
			
				if (disableAfterFading)
				{
					this.enabled = false;
				}
			}
			
			if (Input.touchCount == 1)
			{
				Vector2 pos = Input.GetTouch(0).position;
				// Touch y grows upward while GUI y grows downward, so y is flipped before testing
				// against the GUI area.
				pos.y = Screen.height - Input.GetTouch(0).position.y;
			
				Vector2 touchDelta = EstimatedTouchDeltaPosition(Input.GetTouch(0));

				Rect touchArea;
				// The area is tested in native coordinates when a UI manager scales the GUI,
				// because touch positions are in screen pixels.
				if (uiManager != null)
					touchArea = uiManager.mapToNativeCoord(area).uiRect;
				else
					touchArea = area.uiRect;

				if (touchArea.Contains(pos))
				{
					// Adding the raw delta means an upward drag raises scrollPosition.y: a move
					// from (100,400) to (100,430) scrolls 30 further down the text.
					scrollPosition = scrollPosition + touchDelta;
				}
			}

			// This runs every frame after the delta is used, so the next frame compares against
			// this one.
			UpdatePreviousTouch();
		}

		private Vector2 EstimatedTouchDeltaPosition(Touch touchInput)
		{
			// on estime une nouvelle position à partir d'une collection des dernieres touches enregistrées.
			// l'object touch est un struct unity, il ne peut etre null
			int index = previousTouches.FindIndex(obj => obj.fingerId == touchInput.fingerId);

			if (index != -1)
			{
				return touchInput.position - previousTouches[index].position;
			}
			else
			{
				return Vector2.zero;
			}

		}

		private void UpdatePreviousTouch()
		{
			if (Input.touchCount > 0)
			{
				// Takes a snapshot of all current touches. With no touches the list is emptied, so
				// a finger placed again has no previous entry and gives a zero delta.
				previousTouches = new List<Touch>(Input.touches);
			}
			else
			{
				previousTouches.Clear();
			}
		}


	}
