/*
 * Drives the highlight materials for the searchable objects of a map scene. For each scene root,
 * every searchable prefab becomes a SearchObject whose overlap renderers are mapped back to one of
 * three base overlap materials. Selecting or marking an object moves those renderers onto a
 * state-specific variant held by a SelectableMaterial. The variants are private copies shared by
 * all objects, so UpdateMaterials, called each frame through Update, animates every highlighted
 * object at once by fading, blinking and scrolling those copies. Two object dictionaries alternate
 * between scenes, so the previous scene's objects can be restored to their base material
 * separately from the new ones.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SearchMapScenes
{
	[System.Serializable]
	public class SearchMapSearchObjectCtl
	{
		public enum SelectState
		{
			None,
			Select,
			Actionable
		}

		/// <summary>
		/// Last highlight passed to Select; ClearSelectObject resets it to None only when the
		/// selection was not empty.
		/// </summary>
		public SelectState selectState;

		/// <summary>
		/// Current scene's objects keyed by prefab name; objectDictOld holds the previous scene's
		/// objects until the next swap, when that dictionary is reset and reused.
		/// </summary>
		public Dictionary<string, SearchObject> objectDict;
		Dictionary<string, SearchObject> objectDictOld;

		/// <summary>
		/// Scratch buffer reused by ClearSelectObject so that no list is allocated per call.
		/// </summary>
		List<string> mRemoveObjectList = new List<string>();

		/// <summary>
		/// Can hold the same object twice if it is selected twice; ClearSelectObject unselects
		/// every entry.
		/// </summary>
		public List<SearchObject> selectedList = new List<SearchObject>();

		/// <summary>
		/// One entry per targetMaterialNames entry, in the same order, so index i matches
		/// MaterialTargetType.
		/// </summary>
		public List<SelectableMaterial> materialList = new List<SelectableMaterial>();

		/// <summary>
		/// 未確認の調査対象の設定色
		/// </summary>
		public Color unsearchedObjectColor = Color.white;



		/// <summary>
		/// One searchable prefab and the renderers it highlights, each paired with the base overlap
		/// material name it maps to.
		/// </summary>
		public class SearchObject
		{
			public SearchMapSearchObjectCtl objectCtl;
			public PrefabRootObject prefab;
			public Dictionary<Renderer, string> rendererDict = new Dictionary<Renderer, string>();
			public ObjectState state;
			public string name;

			public SearchObject(SearchMapSearchObjectCtl objectCtl, PrefabRootObject prefabRootObject)
			{
				this.objectCtl = objectCtl;
				this.name = prefabRootObject.name;
				this.prefab = prefabRootObject;

				this.rendererDict.Clear();
				// Only renderers whose shared material name is a target name, or that name with
				// the " (Instance)" suffix Unity gives per-renderer copies, are kept; e.g.
				// "MaterialSpriteOverlap (Instance)" is stored as "MaterialSpriteOverlap".
				Dictionary<string, Renderer> prefabRenderers = prefab.GetComponentDict<Renderer>();
				foreach(KeyValuePair<string, Renderer> pair in prefabRenderers)
				{
					Renderer renderer = pair.Value;
					if (renderer.sharedMaterial == null)
					{
						continue;
					}
					if(IsTargetMaterial(renderer.sharedMaterial.name))
					{
						this.rendererDict[renderer] = targetMaterialDict[renderer.sharedMaterial.name];
					}
				}
			}

			public bool Select(ObjectState objectState, SelectState selectState)
			{
				// Overwrites the stored ObjectState, so later UnSelect and Select(SelectState)
				// calls keep using it.
				state = objectState;
				return Select(selectState);
			}

			public bool Select(SelectState selectState)
			{
				// A prefab that compares equal to null yields false and leaves the renderers
				// untouched; callers use this result to drop the entry.
				if(prefab == null)
				{
					return false;
				}
				ApplyMaterial(state, selectState);
				return true;
			}

			public bool UnSelect()
			{
				if(prefab == null)
				{
					return false;
				}
				ApplyMaterial(state, SelectState.None);
				return true;
			}

			void ApplyMaterial(ObjectState objectState, SelectState selectState)
			{
				foreach (KeyValuePair<Renderer, string> pair in rendererDict)
				{
					Renderer renderer = pair.Key;
					string bodyMaterialName = pair.Value;
					// The chosen variant is one of the shared SelectableMaterial copies, so every
					// object in the same state shows the same animation.
					renderer.sharedMaterial = objectCtl.GetMaterial(bodyMaterialName, objectState, selectState);

					// A non-white multiplier is applied through renderer.material, which makes
					// Unity clone the just-assigned variant for this renderer only; the tint
					// therefore stays off other objects, and the clone's " (Instance)" name is
					// still accepted by the target table.
					Color mul = prefab.GetMulColor();
					if(mul != Color.white)
					{
						renderer.material.color = renderer.material.color * mul;
					}
				}
			}

			/// <summary>
			/// Puts every renderer back on the Normal variant and skips renderers that were
			/// destroyed with their scene.
			/// </summary>
			public void ResetMaterial()
			{
				foreach (KeyValuePair<Renderer, string> pair in rendererDict)
				{
					Renderer renderer = pair.Key;
					if (renderer == null)
					{
						continue;
					}

					string bodyMaterialName = pair.Value;
					renderer.sharedMaterial = objectCtl.GetBaseMaterial(bodyMaterialName);
				}
			}
		}

		/// <summary>
		/// Holds the six state variants of one base overlap material, plus the tint and overlap
		/// alpha each source asset started with, so per-frame animation rescales from those
		/// originals instead of compounding.
		/// </summary>
		public class SelectableMaterial
		{
			/// <summary>
			/// Suffixes indexed by MaterialType, so index 3 turns "MaterialSpriteOverlap" into
			/// "MaterialSpriteOverlap_searched".
			/// </summary>
			static readonly string[] nameExtensions = new string[]
			{
				string.Empty, "_noise", "_actionable", "_searched", "_unknown", "_unsearched"
			};

			SearchMapSearchObjectCtl objectCtl;

			public string materialName { get; protected set; }
			Material[] materials = new Material[(int)MaterialType.Max];
			Color[] tintColors = new Color[(int)MaterialType.Max];
			float[] baseAlphas = new float[(int)MaterialType.Max];

			public SelectableMaterial(SearchMapSearchObjectCtl ctl, AssetDict<Material> materialDict, string name)
			{
				objectCtl = ctl;
				materialName = name;

				for (int i = 0; i < (int)MaterialType.Max; i++)
				{
					string targetName = name + nameExtensions[i];
					Material mat;
					if (materialDict.TryGetValue(targetName, out mat) == false)
					{
						Debug.LogError("not found material:" + targetName);
						continue;
					}
					// Each variant is copied so that per-frame colour and offset changes never
					// alter the shared asset. A missing variant leaves a null slot, and that slot
					// is then returned as a null material and skipped by Update.
					materials[i] = new Material(mat);
					// The source asset's _Color and _OverlapColor alpha are stored as the fixed
					// reference that Update rescales each frame.
					tintColors[i] = mat.GetColor("_Color");
					baseAlphas[i] = mat.GetColor("_OverlapColor").a;
				}
			}

			/// <summary>
			/// None gives Noise for Unknown objects and Normal otherwise; Actionable ignores object
			/// state; Select picks Searched, Unknown or UnSearched. Any other combination, or a
			/// variant that failed to load, returns null.
			/// </summary>
			public Material GetMaterial(ObjectState objectState, SelectState selectState)
			{
				switch (selectState)
				{
					case SelectState.None:
						if (objectState == ObjectState.Unknown)
						{
							return materials[(int)MaterialType.Noise];
						}
						return materials[(int)MaterialType.Normal];
					case SelectState.Actionable:
						return materials[(int)MaterialType.Actionable];

					case SelectState.Select:
						switch (objectState)
						{
							case ObjectState.Searched: return materials[(int)MaterialType.Searched];
							case ObjectState.Unknown: return materials[(int)MaterialType.Unknown];
							case ObjectState.UnSearched: return materials[(int)MaterialType.UnSearched];
						}
						break;
				}

				return null;
			}

			/// <summary>
			/// The Noise, Unknown and UnSearched variants are multiplied by the given colour;
			/// Normal, Actionable and Searched keep their original tint.
			/// </summary>
			public void Update(Color unsearchedObjectColor)
			{
				for (int i = 0; i < materials.Length; i++)
				{
					Material material = materials[i];
					if (material == null) continue;
					Color tintColor = tintColors[i];
					if (i != (int)MaterialType.Normal
					&&  i != (int)MaterialType.Actionable
					&&  i != (int)MaterialType.Searched)
					{
						tintColor *= unsearchedObjectColor;
					}
					objectCtl.UpdateMaterial(material, tintColor, baseAlphas[i]);
				}
			}
		}

		/// <summary>
		/// Values are positions in targetMaterialNames and therefore in materialList.
		/// </summary>
		enum MaterialTargetType
		{
			Additive,
			Default,
			EventCharacter
		}

		public enum MaterialType
		{
			Normal,
			Noise,
			Actionable,
			Searched,
			Unknown,
			UnSearched,
			Max
		}

		/// <summary>
		/// Base overlap material names recognised on prefab renderers; their order fixes the
		/// materialList indices and MaterialTargetType.
		/// </summary>
		readonly static string[] targetMaterialNames = new string[]
		{
			"MaterialAdditiveOverlap",
			"MaterialSpriteOverlap",
			"MaterialSpriteOverlapEvchr"
		};
		static Dictionary<string, string> targetMaterialDict;

		/// <summary>
		/// Fills the lookup before any SearchObject constructor calls IsTargetMaterial.
		/// </summary>
		static SearchMapSearchObjectCtl()
		{
			InitializeTargetMaterialDict();
		}

		/// <summary>
		/// Each name maps to itself, and its " (Instance)" form maps back to the base name, giving
		/// six keys, so renderers holding a per-renderer copy still resolve.
		/// </summary>
		static void InitializeTargetMaterialDict()
		{
			targetMaterialDict = new Dictionary<string, string>();
			foreach (string name in targetMaterialNames)
			{
				targetMaterialDict[name] = name;
			}
			foreach (string name in targetMaterialNames)
			{
				targetMaterialDict[name + " (Instance)"] = name;
			}
		}

		public static bool IsTargetMaterial(string materialName)
		{
			return targetMaterialDict.ContainsKey(materialName);
		}


		/// <summary>
		/// Linear search by base name over the three entries; returns null when none matches.
		/// </summary>
		SelectableMaterial GetSelectableObjectMaterial(string name)
		{
			for (int i = 0; i < materialList.Count; ++i)
			{
				if (materialList[i].materialName == name)
				{
					return materialList[i];
				}
			}
			return null;
		}

		Material GetMaterial(string materialName, ObjectState objectState, SelectState selectState)
		{
			SelectableMaterial selectableMaterial = GetSelectableObjectMaterial(materialName);
			if (selectableMaterial == null)
			{
				return null;
			}
			return selectableMaterial.GetMaterial(objectState, selectState);
		}

		/// <summary>
		/// The resting look: the Normal variant, reached through the Searched/None path of
		/// GetMaterial.
		/// </summary>
		Material GetBaseMaterial(string materialName)
		{
			SelectableMaterial selectableMaterial = GetSelectableObjectMaterial(materialName);
			if (selectableMaterial == null)
			{
				return null;
			}
			return selectableMaterial.GetMaterial(ObjectState.Searched, SelectState.None);
		}

		/// <summary>
		/// Needs SearchMap.commonMaterialDict to be loaded already; a name with no variants still
		/// adds an entry whose slots stay null.
		/// </summary>
		void InitializeMaterials()
		{
			materialList.Clear();
			foreach (string materialName in targetMaterialNames)
			{
				SelectableMaterial material = new SelectableMaterial(this, SearchMap.commonMaterialDict, materialName);
				materialList.Add(material);
			}
		}

		/// <summary>
		/// searchMap is assigned first because mInterface is read from it.
		/// </summary>
		public SearchMapSearchObjectCtl(SearchMap searchMap)
		{
			this.searchMap = searchMap;
			mInterface = searchMap.mInterface;
			objectDict = new Dictionary<string, SearchObject>();
			objectDictOld = new Dictionary<string, SearchObject>();

			InitializeMaterials();
		}

		public SearchMap searchMap { get; protected set; }
		public SearchMapMenu mInterface { get; protected set; }
		public RootObjectBase sceneRoot { get; protected set; }

		/// <summary>
		/// Unlike calling SetupNextSceneObjects alone, this also restores the previous scene's
		/// objects right away.
		/// </summary>
		public void Initialize(RootObjectBase sceneRootObject)
		{
			SetupNextSceneObjects(sceneRootObject);
			ResetMaterials(objectDictOld);
		}

		/// <summary>
		/// Swapping first keeps the current objects intact as objectDictOld, while the dictionary
		/// from two scenes back is reset and cleared to receive the new scene. Clearing the
		/// selection last unselects any previous-scene objects that were still highlighted.
		/// </summary>
		public void SetupNextSceneObjects(RootObjectBase sceneRootObject)
		{
			var swap = objectDictOld;
			objectDictOld = objectDict;
			objectDict = swap;

			this.sceneRoot = sceneRootObject;

			Dictionary<string, PrefabRootObject> dict = this.sceneRoot.GetComponentDict<PrefabRootObject>();
			ResetMaterials(objectDict);
			foreach (KeyValuePair<string, PrefabRootObject> pair in dict)
			{
				Entry(pair.Value);
			}
			ClearSelectObject();
		}

		/// <summary>
		/// Restores each object's base material, then empties the given dictionary.
		/// </summary>
		void ResetMaterials(Dictionary<string, SearchObject> objectDict)
		{
			foreach (KeyValuePair<string, SearchObject> pair in objectDict)
			{
				var searchTarget = pair.Value;
				searchTarget.ResetMaterial();
			}
			objectDict.Clear();
		}

		public void ResetMaterials()
		{
			ResetMaterials(objectDict);
		}

		public void ResetOldObjectMaterials()
		{
			ResetMaterials(objectDictOld);
		}

		/// <summary>
		/// Only names the menu reports as searchable are kept. The object starts in the resting
		/// look for its recorded state, and a later prefab with the same name replaces the entry.
		/// </summary>
		public void Entry(PrefabRootObject prefabRootObject)
		{
			string name = prefabRootObject.name;

			if (mInterface.IsSearchableTarget(name))
			{
				SearchObject searchObject = new SearchObject(this, prefabRootObject);
				searchObject.state = SearchMapMenu.GetObjectState(name);
				searchObject.UnSelect();
				objectDict[prefabRootObject.name] = searchObject;
			}
		}

		/// <summary>
		/// Returns early on an empty selection without resetting selectState.
		/// </summary>
		public void ClearSelectObject()
		{
			if(selectedList.Count == 0)
			{
				return;
			}
			mRemoveObjectList.Clear();
			SearchObject entry;
			foreach (SearchObject searchTarget in selectedList)
			{
				// A failed unselect means the prefab is gone, so the entry is removed after the
				// loop and not while iterating; only while it is still this object's, not a later
				// scene's object of the same name.
				if(searchTarget.UnSelect() == false && objectDict.TryGetValue(searchTarget.name, out entry) && entry == searchTarget)
				{
					mRemoveObjectList.Add(searchTarget.name);
				}
			}
			foreach(string removeObjName in mRemoveObjectList)
			{
				objectDict.Remove(removeObjName);
			}
			mRemoveObjectList.Clear();
			selectedList.Clear();
			selectState = SelectState.None;
		}

		/// <summary>
		/// Unknown names are ignored, and a vanished prefab drops its entry; otherwise the object
		/// takes the given state and the Select highlight.
		/// </summary>
		public void Select(string objectName, ObjectState state)
		{
			SearchObject searchObject;
			if(objectDict.TryGetValue(objectName, out searchObject) == false)
			{
				return;
			}

			if(searchObject.prefab == null)
			{
				objectDict.Remove(objectName);
				return;
			}

			searchObject.Select(state, SelectState.Select);
			selectedList.Add(searchObject);
			selectState = SelectState.Select;
		}

		/// <summary>
		/// Keeps the object's stored state and changes only the highlight, e.g. to Actionable from
		/// SelectActionableObjects.
		/// </summary>
		public void Select(string objectName, SelectState selectState = SelectState.Select)
		{
			SearchObject searchObject;
			if (objectDict.TryGetValue(objectName, out searchObject) == false)
			{
				return;
			}

			if (searchObject.prefab == null)
			{
				objectDict.Remove(objectName);
				return;
			}

			searchObject.Select(selectState);
			selectedList.Add(searchObject);
			this.selectState = selectState;
		}

		/// <summary>
		/// Marks every selected object Searched while keeping the Select highlight, so each one
		/// shows the Searched variant.
		/// </summary>
		public void Searched()
		{
			foreach (var selectedObject in selectedList)
			{
				selectedObject.Select(ObjectState.Searched, SelectState.Select);
			}
		}

		/// <summary>
		/// Marks one object Searched in its resting look; the object is not added to selectedList.
		/// </summary>
		public void Searched(string name)
		{
			SearchObject selectedObject;
			if(objectDict.TryGetValue(name, out selectedObject))
			{
				selectedObject.Select(ObjectState.Searched, SelectState.None);
			}
		}

		/// <summary>
		/// Only swaps materials; selectedList is kept, so ResumeSelectedState can restore the
		/// highlight.
		/// </summary>
		public void HideSelectedState()
		{
			foreach(SearchObject searchTarget in selectedList)
			{
				searchTarget.Select(SelectState.None);
			}
		}

		public void ResumeSelectedState()
		{
			foreach (SearchObject searchTarget in selectedList)
			{
				searchTarget.Select(SelectState.Select);
			}
		}

		#region Material
		/// <summary>
		/// Fade level from 0 to 1, moved by UpdateMaterials toward 1 while anything is selected and
		/// toward 0 otherwise.
		/// </summary>
		float mOverlapAlpha;
		/// <summary>
		/// The tint comes from the stored original. The overlap alpha is the original alpha times
		/// the current fade-and-blink factor, and all variants share one scrolling texture offset.
		/// </summary>
		void UpdateMaterial(Material material, Color tintColor, float baseAlpha)
		{
			material.color = tintColor;

			Color overlapColor = material.GetColor("_OverlapColor");
			overlapColor.a = (baseAlpha * mOverlapAndBlinkAlpha);
			material.SetColor("_OverlapColor", overlapColor);

			material.SetTextureOffset("_OverlapTex", mOverlapTexUv);
		}

		#endregion


		/// <summary>
		/// Product of fade and blink, recomputed by each UpdateMaterials call; it starts at 1.
		/// </summary>
		float mOverlapAndBlinkAlpha = 1f;
		Vector2 mOverlapTexUv = new Vector2();

		float blinkStartTime;


		public void Update(bool isObjectSelected)
		{
			UpdateMaterials(isObjectSelected);
		}

		/// <summary>
		/// Drops the current selection, then selects as Actionable every object for which the
		/// menu's UpdateActionList reports true, clearing that list after each hit; returns how
		/// many objects end up selected.
		/// </summary>
		public int SelectActionableObjects()
		{
			ClearSelectObject();

			// A copy is enumerated: Select removes an entry whose prefab is gone.
			foreach (var searchTarget in new Dictionary<string, SearchObject>(objectDict))
			{
				string objectName = searchTarget.Key;
				if (this.searchMap.mInterface.UpdateActionList(objectName))
				{
					this.searchMap.mInterface.ClearActionList();
					Select(objectName, SelectState.Actionable);
				}
			}
			return selectedList.Count;
		}

		/// <summary>
		/// Answers without selecting anything but still clears the current selection. Objects whose
		/// prefab exists but is inactive are skipped, and the first hit ends the search.
		/// </summary>
		public bool IsExistActionableObject()
		{
			ClearSelectObject();

			foreach (var searchTarget in objectDict)
			{
				string objectName = searchTarget.Key;

				var searchObject = searchTarget.Value;
				if (searchObject != null && searchObject.prefab && !searchObject.prefab.gameObject.activeSelf)
				{
					continue;
				}

				if (this.searchMap.mInterface.UpdateActionList(objectName))
				{
					this.searchMap.mInterface.ClearActionList();
					return true;
				}
			}
			return false;
		}

		public void ResetBlink()
		{
			var settings = SearchMap.settings.selectObjectSettings;
			blinkStartTime = Time.time;
			// Backing the start off by a quarter interval makes the first blink start at
			// sin(π/2), the alphaMax peak, and not mid-swing.
			blinkStartTime -= settings.alphaInterval * 0.25f;
		}

		/// <summary>
		/// Any current selection forces the fade-in path, so fading out happens only when the
		/// caller passes false and nothing is selected.
		/// </summary>
		public void UpdateMaterials(bool isObjectSelected)
		{
			isObjectSelected |= 0 < selectedList.Count;

			//慣性ドリフトの無いパンチの効いた線形的な動きはエレガント差に欠ける
			#region AnimateAlphas
			var settings = SearchMap.settings.selectObjectSettings;
			float dt = Time.deltaTime;
			// fadeSpeed is the number of seconds for a full fade: with 0.4 and a 0.02 s frame, the
			// step is 0.05.
			float fadeStep = (1f / settings.fadeSpeed) * dt;
			if (isObjectSelected)
			{
				if (mOverlapAlpha < 1f)
				{
					mOverlapAlpha += fadeStep;
					if (1f < mOverlapAlpha)
					{
						mOverlapAlpha = 1f;
					}
				}
			}
			else
			{
				if (0 < mOverlapAlpha)
				{
					mOverlapAlpha -= fadeStep;
					if (mOverlapAlpha <= 0f)
					{
						mOverlapAlpha = 0f;
						ClearSelectObject();
					}
				}
			}

			#endregion

			// blinkRate is the phase within alphaInterval, in [0,1); the sine maps it to 0..1 and
			// then to alphaMin..alphaMax. With 0.4, 0.7 and a 4 s interval, one second after
			// blinkStartTime gives phase 0.25, sine 1 and alpha 0.7.
			float blinkRate = ((Time.time - blinkStartTime) % settings.alphaInterval) / settings.alphaInterval;
			float blinkAlpha = (1f + Mathf.Sin(blinkRate * 2f * Mathf.PI)) * 0.5f;
			float blinkColorAlpha = settings.alphaMin + ((settings.alphaMax - settings.alphaMin) * blinkAlpha);
			this.mOverlapAndBlinkAlpha = mOverlapAlpha * blinkColorAlpha;
			// uvSpeed is the number of seconds per unit of offset, so 20 scrolls 0.05 per second;
			// zero stops the scroll.
			if (settings.uvSpeed != 0f)
			{
				mOverlapTexUv.y += (1f / settings.uvSpeed) * dt;
			}

			// update Materials
			for (int i = 0; i < materialList.Count; i++)
			{
				var material = materialList[i];
				Color tintColor = this.unsearchedObjectColor;
				// Index 2 is the event-character material, whose unsearched-type variants are
				// tinted white; the other materials take unsearchedObjectColor.
				if(i == (int)MaterialTargetType.EventCharacter)
				{
					tintColor = Color.white;
				}
				material.Update(tintColor);
			}
		}
	}

}
