/*
 * Wraps a Text and an Image that show short search-map messages, with an icon for each Type. The
 * constructor looks up "ui_icon_data" plus a three-digit index for every Type below Max. For
 * example, Plant (7) looks up "ui_icon_data007". Types whose sprite is missing get no entry.
 */
using System;
using System.Collections.Generic;
using SLua;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SearchMapMiniMessage {
	public enum Type {
		Animal,
		Environment,
		Mechanics,
		Human,
		Document,
		Object,
		Unknown,
		Plant,
		Attention,
		Conversation,
		Connecting,
		Max,
	}

	private Text mText;
	private Image mImage;
	private Dictionary<Type, Sprite> mSpriteDict = new Dictionary<Type, Sprite>();

	public SearchMapMiniMessage(Text text, Image image, SpriteDictionary spriteDict)
	{
		this.mText = text;
		this.mImage = image;

		for(int i=0; i<(int)Type.Max; i++)
		{
			Sprite sp;
			string name = "ui_icon_data" + i.ToString("D3");
			if(spriteDict.TryGetValue(name, out sp))
			{
				mSpriteDict[(Type)i] = sp;
			}
		}
	}

	public string text
	{
		set {
			this.mText.text = value;
		}
	}

	public Type type
	{
		set {
			Sprite sp;
			// A Type with no sprite leaves the current image unchanged.
			if(mSpriteDict.TryGetValue(value, out sp)) {
				mImage.sprite = sp;
			}
		}
	}

	public Sprite sprite
	{
		set {
			this.mImage.sprite = value;
		}
	}

	public Sprite GetTypeSprite(Type type) 
	{
		Sprite sp = null;
		mSpriteDict.TryGetValue(type, out sp);
		return sp;
	}

	public static Type Parse(string type)
	{
		try
		{
			// Case-insensitive, so "plant" and "Plant" both give Plant. Unknown names fall back to
			// Unknown, and so does null, because ArgumentNullException derives from
			// ArgumentException.
			return (Type)System.Enum.Parse(typeof(Type), type, true);
		}
		catch(System.ArgumentException)
		{
			return Type.Unknown;
		}

	}
}
