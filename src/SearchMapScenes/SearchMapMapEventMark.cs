/*
 * Cycles the event-mark icon on each map point. Setup stores the sprite sheet, resets the step and
 * timer, shows each point's first event sprite, and keeps the points that have events. Sprites are
 * resolved once, in Setup, into each EventInfo. Update adds up elapsed time and, for each
 * changeTime (1 s) that has passed, advances the step and shows events[step % count] on every kept
 * point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SearchMapScenes
{
	internal class SearchMapMapEventMark
	{
		private int markStep;
		private float changeTime;
		private float changeTimer;
		private List<MapPoint> markTogglePoints;
		private SpriteDictionary spriteUiMenu;

		Dictionary<EventType, string> eventTypeToSpriteNameDict;

		public SearchMapMapEventMark()
		{
			this.changeTime = 1.0f;
			this.markTogglePoints = new List<MapPoint>();
			// Animal and Insect share a sprite. Types missing from this table keep whatever sprite
			// their EventInfo already had.
			Dictionary<EventType, string> tbl = new Dictionary<EventType, string>();
			tbl.Add(EventType.PlayerPosition, "uimap_event000");
			tbl.Add(EventType.Talker, "uimap_event001");
			tbl.Add(EventType.Animal, "uimap_event002");
			tbl.Add(EventType.Insect, "uimap_event002");
			tbl.Add(EventType.Enemy, "uimap_event003");
			tbl.Add(EventType.Event, "uimap_event004");
			tbl.Add(EventType.Submission, "uimap_event005");
			tbl.Add(EventType.Treasure, "uimap_event006");
			tbl.Add(EventType.Camp, "uimap_event007");
			this.eventTypeToSpriteNameDict = tbl;
		}

		internal void Setup(List<MapPoint> pointList, SpriteDictionary spriteUiMenu)
		{
			this.spriteUiMenu = spriteUiMenu;
			this.markStep = 0;
			this.changeTimer = 0.0f;
			this.markTogglePoints.Clear();
			foreach(MapPoint p in pointList)
			{
				// Only points with events are cycled, but every point goes through SetEventMark so
				// points without events hide their mark.
				if(p.events != null && 0 < p.events.Length)
				{
					this.markTogglePoints.Add(p);
				}

				SetEventMark(p);
			}
		}

		internal void Update(float deltaTime)
		{
			this.changeTimer += deltaTime;
			if (this.changeTime <= this.changeTimer)
			{
				// Catches up several steps after a long frame: a timer of 2.5 with changeTime 1
				// advances 2 steps and leaves 0.5.
				float stepCount = Mathf.Floor(this.changeTimer / this.changeTime);
				this.changeTimer -= this.changeTime * stepCount;
				this.markStep += (int)stepCount;
				this.UpdateEventMark();
			}
		}

		private void UpdateEventMark()
		{
			foreach (MapPoint point in this.markTogglePoints)
			{
				this.UpdateEventMark(point);
			}
		}

		private void SetEventMark(MapPoint mapPoint)
		{
			Image imgEventMark = mapPoint.imageEventMark;
			if (mapPoint.events == null || mapPoint.events.Length == 0)
			{
				imgEventMark.gameObject.SetActive(false);
				return;
			}

			foreach (EventInfo eventInfo in mapPoint.events)
			{
				string spriteName;
				// The lookup writes straight into eventInfo.sprite. A warning is logged when the
				// mapped name is not in the sheet.
				if(this.eventTypeToSpriteNameDict.TryGetValue(eventInfo.type, out spriteName) && !this.spriteUiMenu.TryGetValue(spriteName, out eventInfo.sprite))
				{
					Debug.LogWarning("not found sprite:"+spriteName);
				}
			}

			imgEventMark.gameObject.SetActive(true);
			imgEventMark.sprite = mapPoint.events[0].sprite;
		}

		private void UpdateEventMark(MapPoint mapPoint)
		{
			Image imgEventMark = mapPoint.imageEventMark;
			// The modulo wraps each point separately, so with step 5 a point with 3 events shows
			// index 2.
			EventInfo eventInfo = mapPoint.events[this.markStep % mapPoint.events.Length];
			imgEventMark.sprite = eventInfo.sprite;
		}
	}
}
