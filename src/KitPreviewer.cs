/*
 * Previews two kits of road and background art in a scene and switches between them at runtime.
 * Start builds the material list and both kits, resets shader parameters and applies the current
 * kit; F1 toggles the kit and F2 rebuilds both kits from their assets. ApplyKit sets textures
 * directly the first time; on later calls it flips the background layer index and starts a
 * crossfade. It then either reads per-part values from the kit metadata or uses hard-coded
 * defaults. Most changes are coroutines that ease with the smootherstep curve r³(6r²−15r+10) over
 * the kit's transition duration, and most of them snap to their end value while firstKit is still
 * true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

using Kits;

public class KitPreviewer : MonoBehaviour
{
	/// <summary>
	/// Source assets for the two kits; ReloadKits builds fresh Kit objects from them.
	/// </summary>
	public KitAsset kitA;
	public KitAsset kitB;

	/// <summary>
	/// Always two slots; currentKit picks which slot is current and which is next.
	/// </summary>
	private Kit[] kits;

	public Text debugText;
	public PlaneTransform transformLeft;
	public PlaneTransform transformRight;

	public Material roadCenter;
	public Material roadLeft;
	public Material roadRight;

	public Material borderLeft;
	public Material borderRight;
	public Material noBorderLeft;
	public Material noBorderRight;

	public Material spriteMaterial;
	public Material[] backgroundMaterial;
	public Material[] bgCloseMaterial;
	public Material[] bgFarMaterial;
	public Material particleMaterial;

	public Material[] zensavikMaterials;

	public Animator[] backgroundAnim;
	public Animator[] bgCloseAnim;
	public Animator[] bgFarAnim;

	public ColorSwitch colorSwitch;

	/// <summary>
	/// The seven road and border materials in a fixed order; ResetMaterials and CrossfadeTexture
	/// iterate it.
	/// </summary>
	List<Material> materialList;

	/// <summary>
	/// Time.time at the last ApplyKit; Update shows the seconds elapsed since then.
	/// </summary>
	float kitTime;

	/// <summary>
	/// Every ApplyKit overwrites this with the current kit's transitionDuration, so the inspector
	/// value only lasts until the first apply.
	/// </summary>
	public float CrossfadeTextureDuration = 2.2f;

	public Texture emptyTexture;

	public GameObject BGCamera;

	public GameObject roadCenterObject;
	public GameObject roadLeftObject;
	public GameObject roadRightObject;
	public GameObject borderLeftObject;
	public GameObject borderRightObject;
	public GameObject noBorderLeftObject;
	public GameObject noBorderRightObject;

	/// <summary>
	/// True means slot 0 is current and slot 1 is next; ChangeKit flips it.
	/// </summary>
	bool currentKit = true;
	/// <summary>
	/// Stays true until the end of the first ApplyKit; the coroutines started in that call read it
	/// before their first yield and then skip their animation.
	/// </summary>
	bool firstKit = true;

	public Kit CurrentKit
	{
		get
		{
			return kits[currentKit ? 0 : 1];
		}
	}
	public Kit NextKit
	{
		get
		{
			return kits[currentKit ? 1 : 0];
		}
	}

	[Header("Background")]
	public float tiltDuration = 3f;
	/// <summary>
	/// Selects which of the two background material and animator sets holds the incoming kit; the
	/// outgoing kit stays on the other set while they crossfade.
	/// </summary>
	bool animationIndex = true;
	public int AnimationIndex
	{
		get
		{
			return animationIndex ? 0 : 1;
		}
	}

	public Transform playerTransform;

	void Start()
	{
		// Must be filled before ResetMaterials, which iterates it.
		materialList = new List<Material>() { roadCenter, roadLeft, roadRight, borderLeft, borderRight, noBorderLeft, noBorderRight };

		// The array must exist before ReloadKits fills it and before ApplyKit reads CurrentKit.
		kits = new Kit[2];

		ReloadKits();

		this.ResetMaterials();

		ApplyKit();
	}

	/// <summary>
	/// Zeroes _CrossFade on the road materials and fully resets both background sets; this needs at
	/// least two entries in each background material array.
	/// </summary>
	void ResetMaterials()
	{
		foreach (Material m in materialList)
		{
			m.SetFloat ("_CrossFade", 0);
		}

		List<Material> mList = new List<Material>() {backgroundMaterial[0], bgCloseMaterial[0], bgFarMaterial[0],
			backgroundMaterial[1], bgCloseMaterial[1], bgFarMaterial[1]};
		foreach (Material m in mList)
		{
			m.SetFloat ("_CrossFade", 0);
			m.SetTexture ("_MainTex", emptyTexture);
			m.SetTexture ("_SecondTex", emptyTexture);
			m.SetColor ("_Color", Color.white);
		}
	}

	public void Update()
	{
		// Shows the elapsed time with two decimals, for example 3.456 seconds as "3.46".
		debugText.text = (Time.time - kitTime).ToString("N2");

		if (Input.GetKeyDown(KeyCode.F1))
		{
			ChangeKit();
		}
		if (Input.GetKeyDown (KeyCode.F2))
		{
			ReloadKits ();
		}
	}

	public void ChangeKit()
	{
		currentKit = !currentKit;
		ApplyKit ();
	}

	public void ReloadKits()
	{
		kits [0] = new Kit(kitA);
		kits [1] = new Kit(kitB);
	}

	public void ApplyKit()
	{
		// Read first because every coroutine started below takes this duration.
		CrossfadeTextureDuration = CurrentKit.asset.transitionDuration;

		kitTime = Time.time;

		// On the first kit nothing crossfades, so both texture slots get the kit's texture at
		// once.
		if (firstKit)
		{
			roadCenter.SetTexture ("_MainTex", CurrentKit.RoadCenter);
			roadLeft.SetTexture ("_MainTex", CurrentKit.RoadLeft);
			roadRight.SetTexture ("_MainTex", CurrentKit.RoadRight);
			borderLeft.SetTexture ("_MainTex", CurrentKit.BorderLeft);
			borderRight.SetTexture ("_MainTex", CurrentKit.BorderRight);
			noBorderLeft.SetTexture ("_MainTex", CurrentKit.NoBorderLeft);
			noBorderRight.SetTexture ("_MainTex", CurrentKit.NoBorderRight);

			// AnimationIndex is still 0 here, because only later calls flip it.
			backgroundMaterial[AnimationIndex].SetTexture("_MainTex", CurrentKit.BgMattePaint);
			bgCloseMaterial[AnimationIndex].SetTexture ("_MainTex", CurrentKit.BgClose);
			bgFarMaterial [AnimationIndex].SetTexture ("_MainTex", CurrentKit.BgFar);

			roadCenter.SetTexture ("_SecondTex", CurrentKit.RoadCenter);
			roadLeft.SetTexture ("_SecondTex", CurrentKit.RoadLeft);
			roadRight.SetTexture ("_SecondTex", CurrentKit.RoadRight);
			borderLeft.SetTexture ("_SecondTex", CurrentKit.BorderLeft);
			borderRight.SetTexture ("_SecondTex", CurrentKit.BorderRight);
			noBorderLeft.SetTexture ("_SecondTex", CurrentKit.NoBorderLeft);
			noBorderRight.SetTexture ("_SecondTex", CurrentKit.NoBorderRight);
		}
		else
		{
			// Flipped before the crossfade starts, so AnimationIndex in CrossFadeTextureLayer and
			// in the PlayAnimation calls below names the set for the incoming kit.
			this.animationIndex = !this.animationIndex;
			StartCoroutine(CrossfadeTexture (this.CrossfadeTextureDuration));
		}
		colorSwitch.PlayAnim (CurrentKit.asset.colorAnimation);

		if (CurrentKit.kitMetadata.node != null)
		{
			JSONNode roadNode;
			Vector3 scale = new Vector3(1.68f, 0.75f, 15f);

			roadNode = CurrentKit.kitMetadata.GetNode(KitObjectType.Road, "Left");
			if (roadNode["Scale"] != null)
			{
				scale = CurrentKit.kitMetadata.GetScale(roadNode);
			}
			float leftTilt = roadNode["Tilt"].AsFloat;

			scale = new Vector3(1.68f, 0.75f, 15f);
			roadNode = CurrentKit.kitMetadata.GetNode(KitObjectType.Road, "Right");
			if (roadNode["Scale"] != null)
			{
				scale = CurrentKit.kitMetadata.GetScale(roadNode);
			}
			float rightTilt = roadNode["Tilt"].AsFloat;
			// TiltBorders negates the left angle, so equal Tilt values on both sides give mirrored
			// rolls.
			TiltBorders(leftTilt, rightTilt);

			// GetRoadCurve(true) gives the left side profile and GetRoadCurve(false) the right.
			StartCoroutine(LerpTransformSides(CurrentKit.kitMetadata.GetRoadCurve(true), CurrentKit.kitMetadata.GetRoadCurve(false), this.CrossfadeTextureDuration));

			roadNode = CurrentKit.kitMetadata.GetNode(KitObjectType.Background, "Animation");
			// When the metadata has no animation node, fixed state names are used; PlayAnimation
			// logs an error if the animator lacks the state.
			PlayAnimation(backgroundAnim[AnimationIndex], roadNode != null ? (string) roadNode : "Scrolling_fond_2048x2048");
			roadNode = CurrentKit.kitMetadata.GetNode(KitObjectType.Background, "AnimationClose");
			PlayAnimation(bgCloseAnim[AnimationIndex], roadNode != null ? (string) roadNode : "Empty");
			roadNode = CurrentKit.kitMetadata.GetNode(KitObjectType.Background, "AnimationFar");
			PlayAnimation(bgFarAnim[AnimationIndex], roadNode != null ? (string) roadNode : "Empty");

			roadNode = CurrentKit.kitMetadata[KitObjectType.Road];
			// The Curvature array's entries 0, 1 and 2 become curvatureZ, curvatureX and
			// curvatureBorder. The 2f duration is replaced inside SetCurvature.
			if (roadNode["Curvature"] != null)
			{
				StartCoroutine(SetCurvature(2f, roadNode["Curvature"][0].AsFloat, roadNode["Curvature"][1].AsFloat, roadNode["Curvature"][2].AsFloat));
			}
			else
			{
				StartCoroutine(SetCurvature(2, 0.0015f, 0, 0.002f));
			}

			// For each part, tiling eases over half the transition, the scroll speed changes at
			// once, and scale and position ease over the full transition.
			MetadataElement element = new MetadataElement(roadNode["Center"]);
			StartCoroutine(LerpMaterialScale(roadCenter, "_MainTex", element.Tiling, this.CrossfadeTextureDuration));
			roadCenterObject.GetComponent<TextureScroll>().speedFactor = element.SpeedFactor;

			element = new MetadataElement(roadNode["Left"]);
			StartCoroutine(LerpMaterialScale(roadLeft, "_MainTex", element.Tiling, this.CrossfadeTextureDuration));
			roadLeftObject.GetComponent<TextureScroll>().speedFactor = element.SpeedFactor;
			StartCoroutine(LerpTransformScale(roadLeftObject.transform, element.Scale, this.CrossfadeTextureDuration));
			// The metadata offset is added to the part's base position; for example, an offset of
			// (0.5, 0, 0) gives (-3.25, 0, 67).
			StartCoroutine(LerpTransformPosition(roadLeftObject.transform, element.Offset + new Vector3(-3.75f, 0, 67f), this.CrossfadeTextureDuration));

			element = new MetadataElement(roadNode["Right"]);
			StartCoroutine(LerpMaterialScale(roadRight, "_MainTex", element.Tiling, this.CrossfadeTextureDuration));
			roadRightObject.GetComponent<TextureScroll>().speedFactor = element.SpeedFactor;
			StartCoroutine(LerpTransformScale(roadRightObject.transform, element.Scale, this.CrossfadeTextureDuration));
			StartCoroutine(LerpTransformPosition(roadRightObject.transform, element.Offset + new Vector3(3.75f, 0, 67f), this.CrossfadeTextureDuration));

			element = new MetadataElement(roadNode["BorderLeft"]);
			StartCoroutine(LerpMaterialScale(borderLeft, "_MainTex", element.Tiling, this.CrossfadeTextureDuration));
			borderLeftObject.GetComponent<TextureScroll>().speedFactor = element.SpeedFactor;
			// Borders shrink, swap texture and regrow instead of crossfading, which is why
			// CrossfadeTexture skips the two border materials.
			StartCoroutine(TransitionBorder(borderLeftObject.transform, borderLeft, CurrentKit.BorderLeft, this.CrossfadeTextureDuration, element.Scale));
			StartCoroutine(LerpTransformPosition(borderLeftObject.transform, element.Offset + new Vector3(0, 0, 0), this.CrossfadeTextureDuration));

			element = new MetadataElement(roadNode["BorderRight"]);
			StartCoroutine(LerpMaterialScale(borderRight, "_MainTex", element.Tiling, this.CrossfadeTextureDuration));
			borderRightObject.GetComponent<TextureScroll>().speedFactor = element.SpeedFactor;
			StartCoroutine(TransitionBorder(borderRightObject.transform, borderRight, CurrentKit.BorderRight, this.CrossfadeTextureDuration, element.Scale));
			StartCoroutine(LerpTransformPosition(borderRightObject.transform, element.Offset + new Vector3(0, 0, 0), this.CrossfadeTextureDuration));

			element = new MetadataElement(roadNode["NoBorderLeft"]);
			StartCoroutine(LerpMaterialScale(noBorderLeft, "_MainTex", element.Tiling, this.CrossfadeTextureDuration));
			noBorderLeftObject.GetComponent<TextureScroll>().speedFactor = element.SpeedFactor;
			StartCoroutine(LerpTransformScale(noBorderLeftObject.transform, element.Scale, this.CrossfadeTextureDuration));
			// The base positions mirror each other: the left part sits at x = 5 and the right part
			// at x = -5, both raised by 0.01.
			StartCoroutine(LerpTransformPosition(noBorderLeftObject.transform, element.Offset + new Vector3(5, 0.01f, 0), this.CrossfadeTextureDuration));

			element = new MetadataElement(roadNode["NoBorderRight"]);
			StartCoroutine(LerpMaterialScale(noBorderRight, "_MainTex", element.Tiling, this.CrossfadeTextureDuration));
			noBorderRightObject.GetComponent<TextureScroll>().speedFactor = element.SpeedFactor;
			StartCoroutine(LerpTransformScale(noBorderRightObject.transform, element.Scale, this.CrossfadeTextureDuration));
			StartCoroutine(LerpTransformPosition(noBorderRightObject.transform, element.Offset + new Vector3(-5, 0.01f, 0), this.CrossfadeTextureDuration));
		}
		else
		{
			noBorderRight.SetTextureScale("_MainTex", new Vector2(0.95f, 7.5f));
			noBorderLeft.SetTextureScale("_MainTex", new Vector2(0.95f, 7.5f));
			borderRight.SetTextureScale("_MainTex", new Vector2(0.95f, 7.5f));
			borderLeft.SetTextureScale("_MainTex", new Vector2(0.95f, 7.5f));
			roadRight.SetTextureScale("_MainTex", new Vector2(0.95f, 7.5f));
			roadLeft.SetTextureScale("_MainTex", new Vector2(0.95f, 7.5f));
			roadCenter.SetTextureScale("_MainTex", new Vector2(0.95f, 7.5f));

			Vector3 defaultRoadSize = new Vector3(1.68f, 0.75f, 15f);
			StartCoroutine(LerpTransformScale(roadLeftObject.transform, defaultRoadSize, this.CrossfadeTextureDuration));
			StartCoroutine(LerpTransformScale(roadRightObject.transform, defaultRoadSize, this.CrossfadeTextureDuration));

			// Fresh zero arrays ease both side profiles back to flat.
			StartCoroutine(LerpTransformSides(new float[10], new float[10], this.CrossfadeTextureDuration));

			PlayAnimation(backgroundAnim[AnimationIndex], "Scrolling_fond_2048x2048");
			PlayAnimation(bgCloseAnim[AnimationIndex], "Empty");
			PlayAnimation(bgFarAnim[AnimationIndex], "Empty");
			TiltBorders(0, 0);

			// These tilings replace the 0.95 values set above during the same call.
			roadCenter.SetTextureScale("_MainTex", new Vector2(1, 7.5f));
			roadLeft.SetTextureScale("_MainTex", new Vector2(1, 7.5f));
			roadRight.SetTextureScale("_MainTex", new Vector2(1, 7.5f));

			borderLeft.SetTextureScale("_MainTex", new Vector2(1, 7.5f));
			borderRight.SetTextureScale("_MainTex", new Vector2(1, 7.5f));
			noBorderLeft.SetTextureScale("_MainTex", new Vector2(1, 7.5f));
			noBorderRight.SetTextureScale("_MainTex", new Vector2(1, 7.5f));

			// With no metadata, borders regrow to a fixed (1, 7.5, 0) scale with the kit's border
			// textures.
			StartCoroutine(TransitionBorder(borderLeftObject.transform, borderLeft, CurrentKit.BorderLeft, this.CrossfadeTextureDuration, new Vector3(1, 7.5f, 0)));
			StartCoroutine(TransitionBorder(borderRightObject.transform, borderRight, CurrentKit.BorderRight, this.CrossfadeTextureDuration, new Vector3(1, 7.5f, 0)));
			StartCoroutine(LerpTransformScale(noBorderLeftObject.transform, new Vector3(1, 7.5f, 0), this.CrossfadeTextureDuration));
			StartCoroutine(LerpTransformScale(noBorderRightObject.transform, new Vector3(1, 7.5f, 0), this.CrossfadeTextureDuration));

			StartCoroutine(LerpTransformPosition(roadLeftObject.transform, new Vector3(-3.75f, 0f, 67f), this.CrossfadeTextureDuration));
			StartCoroutine(LerpTransformPosition(roadRightObject.transform, new Vector3(3.75f, 0f, 67f), this.CrossfadeTextureDuration));
			StartCoroutine(LerpTransformPosition(borderLeftObject.transform, new Vector3(0f, 0f, 0f), this.CrossfadeTextureDuration));
			StartCoroutine(LerpTransformPosition(borderRightObject.transform, new Vector3(0f, 0f, 0f), this.CrossfadeTextureDuration));
			StartCoroutine(LerpTransformPosition(noBorderLeftObject.transform, new Vector3(5f, 0.01f, 0f), this.CrossfadeTextureDuration));
			StartCoroutine(LerpTransformPosition(noBorderRightObject.transform, new Vector3(-5f, 0.01f, 0f), this.CrossfadeTextureDuration));

			StartCoroutine(SetCurvature(2, 0.0015f, 0, 0.002f));
		}

		// Cleared only after every coroutine has started, so each of them has already seen true
		// for the first kit.
		if(firstKit) firstKit = false;
	}

	/// <summary>
	/// Puts the new kit's textures on the set at AnimationIndex. It then drives _CrossFade up from
	/// 0 to 1 on the other set and down from 1 to 0 on the new one. For example, with duration 2
	/// and t = 0.5, the outgoing set gets 0.25 and the incoming set 0.75.
	/// </summary>
	IEnumerator CrossFadeTextureLayer(float duration)
	{
		backgroundMaterial[this.AnimationIndex].SetTexture ("_MainTex", CurrentKit.BgMattePaint);
		bgCloseMaterial[this.AnimationIndex].SetTexture ("_MainTex", CurrentKit.BgClose);
		bgFarMaterial[this.AnimationIndex].SetTexture ("_MainTex", CurrentKit.BgFar);

		List<Material> firstList = new List<Material>() {
			backgroundMaterial[1- this.AnimationIndex], bgCloseMaterial[1 - this.AnimationIndex], bgFarMaterial[1 - this.AnimationIndex] };
		List<Material> secondList = new List<Material>() {
			backgroundMaterial[this.AnimationIndex], bgCloseMaterial[this.AnimationIndex], bgFarMaterial[this.AnimationIndex]};

		float t = 0;
		while(t <= duration)
		{
			foreach (Material m in firstList)
			{
				m.SetFloat ("_CrossFade", t/duration);
			}
			foreach (Material m in secondList)
			{
				m.SetFloat ("_CrossFade", 1f - t/duration);
			}

			yield return null;

			t += Time.deltaTime;
		}

		// The loop stops at a frame boundary, so the exact end values are written here.
		foreach (Material m in firstList)
		{
			m.SetFloat ("_CrossFade", 1f);
		}
		foreach (Material m in secondList)
		{
			m.SetFloat ("_CrossFade", 0f);
		}			
	}

	/// <summary>
	/// Loads the new kit into _SecondTex and raises _CrossFade from 0 to 1 on the five non-border
	/// road materials. It then resets _CrossFade to 0 and copies the new textures into _MainTex, so
	/// the next transition starts from the same state.
	/// </summary>
	IEnumerator CrossfadeTexture(float duration)
	{
		// The background layers fade in parallel on their own coroutine.
		StartCoroutine (CrossFadeTextureLayer (duration));

		roadCenter.SetTexture ("_SecondTex", CurrentKit.RoadCenter);
		roadLeft.SetTexture ("_SecondTex", CurrentKit.RoadLeft);
		roadRight.SetTexture ("_SecondTex", CurrentKit.RoadRight);
		noBorderLeft.SetTexture ("_SecondTex", CurrentKit.NoBorderLeft);
		noBorderRight.SetTexture ("_SecondTex", CurrentKit.NoBorderRight);

		float t = 0;
		while(t <= duration)
		{
			foreach (Material m in materialList)
			{
			if(m != borderLeft && m != borderRight)
				m.SetFloat ("_CrossFade", t/duration);
			}

			yield return null;

			t += Time.deltaTime;
		}

		// Swapping _CrossFade back to 0 and the textures into _MainTex in the same frame keeps the
		// new kit shown without a jump.
		foreach (Material m in materialList)
		{
			if(m != borderLeft && m != borderRight)
				m.SetFloat ("_CrossFade", 0f);
		}
		roadCenter.SetTexture ("_MainTex", CurrentKit.RoadCenter);
		roadLeft.SetTexture ("_MainTex", CurrentKit.RoadLeft);
		roadRight.SetTexture ("_MainTex", CurrentKit.RoadRight);
		noBorderLeft.SetTexture ("_MainTex", CurrentKit.NoBorderLeft);
		noBorderRight.SetTexture ("_MainTex", CurrentKit.NoBorderRight);
	}

	// Animation

	public void PlayAnimation(Animator animator, string animationName)
	{
		// Only layer 0 is checked for the state hash; a missing state logs an error and leaves the
		// animator as it was.
		if (!animator.HasState (0, Animator.StringToHash (animationName)))
		{
			Debug.LogError(string.Format("Animation not found: {0}", animationName));
			return;
		}

		// Layer -1 lets the animator find the state, and normalized time 0 restarts the state from
		// its beginning.
		animator.Play (animationName, -1, 0);
	}

	// Tilt

	public void Tilt(float degree)
	{
		// The camera eases to X = degree with Y = 180, while the player gets degree + 4.1 with Y =
		// 0; for example, degree 10 gives camera X 10 and player X 14.1.
		StartCoroutine (TiltLerp (BGCamera.transform, degree, 180f, tiltDuration));

		degree += 4.1f;
		StartCoroutine (TiltLerp (playerTransform, degree, 0f, tiltDuration));
	}

	public void TiltBorders(float degreeL, float degreeR)
	{
		// Only the Z roll differs; the left side uses the negated angle.
		StartCoroutine(TiltLerp(roadLeftObject.transform, 0, 0, this.CrossfadeTextureDuration, - degreeL));
		StartCoroutine(TiltLerp(roadRightObject.transform, 0, 0, this.CrossfadeTextureDuration, degreeR));
	}

	public IEnumerator SetCurvature(float duration = 2f, float curvatureZ = 0.0015f, float curvatureX = 0, float curvatureBorder = 0.002f)
	{
		// The duration argument is replaced: it becomes 0 on the first kit and the transition
		// duration otherwise.
		duration = firstKit ? 0 : this.CrossfadeTextureDuration;
		List<Material> list = new List<Material>() {
			roadCenter, roadLeft, roadRight, borderLeft, borderRight, noBorderLeft, noBorderRight, spriteMaterial, particleMaterial};
		// The list covers the road, sprite, particle and every extra material, so all of them bend
		// together.
		list.AddRange (zensavikMaterials);

		// The start values come only from roadCenter, so every material in the list eases from
		// roadCenter's values.
		float baseCurvatureZ = list[0].GetFloat ("_CurvatureZ");
		float baseCurvatureX = list[0].GetFloat ("_CurvatureX");
		float baseCurvatureBorder = list[0].GetFloat ("_CurvatureBorder");

		float t = 0;
		while (t < duration)
		{
			float r = (t / duration);
			// Smootherstep easing: r = 0.5 stays 0.5, and r = 0.25 becomes about 0.104, so the
			// motion starts and ends slowly.
			r = r * r * r * (r * (6 * r - 15) + 10);

			foreach (Material m in list)
			{
				m.SetFloat ("_CurvatureZ", Mathf.Lerp (baseCurvatureZ, curvatureZ, r));
				m.SetFloat ("_CurvatureX", Mathf.Lerp (baseCurvatureX, curvatureX, r));
				m.SetFloat ("_CurvatureBorder", Mathf.Lerp (baseCurvatureBorder, curvatureBorder, r));
			}

			yield return null;

			t += Time.deltaTime;
		}

		// With duration 0 the loop is skipped and the targets are written at once.
		foreach (Material m in list)
		{
			m.SetFloat ("_CurvatureZ", curvatureZ);
			m.SetFloat ("_CurvatureX", curvatureX);
			m.SetFloat ("_CurvatureBorder", curvatureBorder);
		}
	}

	/// <summary>
	/// Eases from the object's current world rotation to the Euler angles (degree, y, z). It does
	/// not check firstKit, so it always runs for the full duration.
	/// </summary>
	IEnumerator TiltLerp(Transform transformObject, float degree, float y, float duration, float z = 0)
	{
		Quaternion from = transformObject.transform.rotation;
		Quaternion to = Quaternion.Euler (degree, y, z);

		float t = 0;
		while (t < duration)
		{
			float r = t / duration;
			r = r * r * r * (r * (6 * r - 15) + 10);

			transformObject.transform.rotation = Quaternion.Lerp (from, to, r);

			yield return null;

			t += Time.deltaTime;
		}
		// Lerp with 1 lands exactly on the target rotation after the last partial frame.
		transformObject.transform.rotation = Quaternion.Lerp (from, to, 1);
	}

	IEnumerator LerpTransformPosition(Transform transformObject, Vector3 end, float duration, bool special = false)
	{
		if(firstKit) duration = 0;

		Vector3 start = transformObject.localPosition;

		// The special path jumps x to -end.x/4, for example to -1 for end.x = 4. It eases there
		// for half the duration while y drops by 0.1, then eases to end for the other half.
		if (special)
		{
			Vector3 position = transformObject.localPosition;
			position.x = -end.x / 4f;
			transformObject.localPosition = position;

			duration /= 2f;
			Vector3 firstEnd = end;
			firstEnd.y = transformObject.localPosition.y - 0.1f;
			firstEnd.x = -end.x / 4f;
			// The nested call is awaited, so the second leg starts only after the first finishes.
			yield return StartCoroutine (LerpTransformPosition (transformObject, firstEnd, duration));

			start = firstEnd;
		}

		float t = 0;
		while (t < duration)
		{
			float r = t / duration;
			r = r * r * r * (r * (6 * r - 15) + 10);

			transformObject.transform.localPosition = Vector3.Lerp (start, end, r);

			yield return null;

			t += Time.deltaTime;
		}
		transformObject.transform.localPosition = Vector3.Lerp (start, end, 1);
	}

	/// <summary>
	/// Eases localScale to end; on the first kit it sets end at once.
	/// </summary>
	IEnumerator LerpTransformScale(Transform transformObject, Vector3 end, float duration)
	{
		if(firstKit) duration = 0;
		
		Vector3 start = transformObject.localScale;
		
		float t = 0;
		while (t < duration)
		{
			float r = t / duration;
			r = r * r * r * (r * (6 * r - 15) + 10);

			transformObject.transform.localScale = Vector3.Lerp (start, end, r);

			yield return null;

			t += Time.deltaTime;
		}		

		transformObject.transform.localScale = Vector3.Lerp (start, end, 1);
	}

	/// <summary>
	/// Shrinks the object to (0, 0, 1) over half the duration, puts the new texture in both slots,
	/// waits a frame and grows it to end over the other half. With a duration of 2.2, each half
	/// takes 1.1 seconds; on the first kit it swaps the texture and sets end at once.
	/// </summary>
	IEnumerator TransitionBorder(Transform transformObject, Material m, Texture newTexture, float duration, Vector3 end)
	{
		if(firstKit) duration = 0;

		duration /= 2;

		Vector3 start = transformObject.transform.localScale;
		Vector3 firstEnd = new Vector3(0, 0, 1);
		
		float t = 0;
		while (t < duration)
		{
			float r = t / duration;
			r = r * r * r * (r * (6 * r - 15) + 10);
			
			transformObject.transform.localScale = Vector3.Lerp (start, firstEnd, r);
			
			yield return null;
			
			t += Time.deltaTime;
		}		
		
		transformObject.transform.localScale = firstEnd;
		m.SetTexture ("_MainTex", newTexture);
		m.SetTexture ("_SecondTex", newTexture);

		yield return null;

		t = 0;
		while (t < duration)
		{
			float r = t / duration;
			r = r * r * r * (r * (6 * r - 15) + 10);
			
			transformObject.transform.localScale = Vector3.Lerp (firstEnd, end, r);
			
			yield return null;
			
			t += Time.deltaTime;
		}
		
		transformObject.transform.localScale = end;
	}

	/// <summary>
	/// Eases a float shader property from its current value; on the first kit it sets the value at
	/// once.
	/// </summary>
	IEnumerator LerpMaterialFloat(Material m, string param, float value, float duration)
	{
		if(firstKit) duration = 0;

		float first = m.GetFloat(param);
		float t = 0;
		while (t < duration)
		{
			float r = t / duration;
			r = r * r * r * (r * (6 * r - 15) + 10);

			m.SetFloat (param, Mathf.Lerp (first, value, r));

			yield return null;

			t += Time.deltaTime;
		}
		m.SetFloat (param, value);
	}

	IEnumerator LerpMaterialScale(Material m, string param, Vector2 value, float duration)
	{
		// Halving happens before the firstKit check, so tiling finishes halfway through the
		// transition; for example, 2.2 becomes 1.1 seconds.
		duration /= 2;

		if(firstKit) duration = 0;

		Vector2 first = m.GetTextureScale(param);
		float t = 0;
		while (t < duration)
		{
			float r = t / duration;
			r = r * r * r * (r * (6 * r - 15) + 10);
			
			m.SetTextureScale (param, Vector2.Lerp (first, value, r));
			
			yield return null;
			
			t += Time.deltaTime;
		}
		m.SetTextureScale (param, value);
	}

	/// <summary>
	/// Eases the ten derivative values of each side toward the given profiles, calling
	/// ProcessValues every frame. Unlike most of the lerps, it does not check firstKit.
	/// </summary>
	IEnumerator LerpTransformSides(float[] left, float[] right, float duration)
	{

		// An 11-entry array is processed first, before its values are copied into a 10-entry start
		// buffer.
		if(transformLeft.derivative.Length == 11)
			transformLeft.ProcessValues ();

		if(transformRight.derivative.Length == 11)
			transformRight.ProcessValues ();

		float[] initLeft = new float[10];
		transformLeft.derivative.CopyTo(initLeft, 0);
		float[] initRight = new float[10];
		transformRight.derivative.CopyTo(initRight, 0);

		float t = 0;
		while (t < duration)
		{
			float r = t / duration;
			r = r * r * r * (r * (6 * r - 15) + 10);

			for (int i = 0; i < 10; i++)
			{
				transformLeft.derivative [i] = Mathf.Lerp (initLeft[i], left [i], r);
				// The right side starts from its old values reversed and negated; for example,
				// entry 0 starts at -initRight[9].
				transformRight.derivative [i] = Mathf.Lerp (-initRight[9-i], right [i], r);
			}
			transformLeft.ProcessValues ();
			transformRight.ProcessValues ();

			yield return null;

			t += Time.deltaTime;
		}

		// The passed arrays themselves become the derivative arrays, so later changes to them
		// affect the sides.
		transformLeft.derivative = left;
		transformRight.derivative = right;
		transformLeft.ProcessValues ();
		transformRight.ProcessValues ();
	
		yield return null;
	}
}
