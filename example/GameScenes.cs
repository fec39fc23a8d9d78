using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the game and media scenes (Cards, Food, StickerFree, StickerObjectives, VideoRaw) hold beyond the scene table:
/// the camera, the prefabs, lists and values their controllers are given in the editor, blank placeholder art. Run by
/// Host.SceneSetups once the table's objects are built, before their Awake.
/// </summary>
public static class GameScenes
{
	static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	// Memory cards: two rounds from two pairs, three card faces, the box a button, the rows laid out by layout groups.
	public static void Cards()
	{
		LessonScenes.Camera();
		CardsController c = Find<CardsController>();
		c.numberOfRounds = 2;
		c.initialNumberOfPairs = 2;
		for (int i = 0; i < 3; i++) c.cards.Add(new Card { icon = Resources.Load<Sprite>("Games/Cards/card" + i) });
		c.topContainer.gameObject.AddComponent<HorizontalLayoutGroup>();
		c.bottomContainer.gameObject.AddComponent<HorizontalLayoutGroup>();
		c.box.AddComponent<Button>();
		c.cardPrefab = Resources.Load<GameObject>("Games/Card");
	}

	public static void StickerFree() { Stickers(Find<StickerFreeGameController>().objectives); }
	public static void StickerObjectives() { Stickers(Find<StickerObjectivesGameController>().objectives); }

	// Two stickers, each with its place on the board (at x -2 and 1, y 2).
	static void Stickers(List<StickerElement> objectives)
	{
		LessonScenes.Camera();
		StickerGameComponents c = Find<StickerGameComponents>();
		c.stickerPrefab = Resources.Load<GameObject>("Games/Sticker");
		for (int i = 0; i < 2; i++)
		{
			Image place = LessonScenes.Child(c, "Place" + i, typeof(RectTransform)).AddComponent<Image>();
			place.transform.position = new Vector3(3 * i - 2, 2, 0);
			objectives.Add(new StickerElement { name = "Sticker" + i, sprite = Resources.Load<Sprite>("Games/Stickers/sticker" + i), placedImage = place });
		}
	}

	// The food shop: two customers (Cowy, Elliot) and two foods (apple, pear), five of each on the shelf; four places in the
	// basket, which takes drops once an order is spoken; the price text's shadow; the money prefab.
	public static void Food()
	{
		LessonScenes.Camera();
		FoodController c = Find<FoodController>();
		c.basket.AddComponent<Image>().raycastTarget = false;
		LessonScenes.Child(c.priceText, "Shadow", typeof(RectTransform)).AddComponent<Text>();
		c.basketPositions = Enumerable.Range(0, 4).Select(i => LessonScenes.Child(c.basket, "Place" + i).transform).ToArray();
		c.money = Resources.Load<GameObject>("Games/Money");
		foreach (string name in new[] { "Cowy", "Elliot" }) c.characters.Add(new FoodController.Character { name = name, characterPrefab = Resources.Load<GameObject>("Animations/" + name + "/" + name) });
		foreach (string food in new[] { "Apple", "Pear" })
		{
			c.ObjectiveElements.Add(new FoodElement { name = food });
			for (int i = 0; i < 5; i++) LessonScenes.Child(c.foodContainer, food, typeof(RectTransform), typeof(Image)).AddComponent<FoodBehaviour>();
		}
	}

	// The video's controls hide after three seconds without a tap.
	public static void VideoRaw() { Find<VideoAutoHide>().timeToHide = 3f; }
}
