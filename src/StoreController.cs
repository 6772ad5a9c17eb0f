/*
 * Builds the store carousel in Awake. For each configured StoreItem it makes sure
 * PersistenceEngine.StoreItems holds a saved entry keyed by AchievementID, seeding new entries
 * from the item's defaults, and spawns a tile offset along the scroll content. Each tile is filled
 * from the saved data with an icon or 3D model, a title, a counter and a button state, and the
 * tile transforms are handed to the ScrollSnapZoom. UpdateStore later re-reads the saved data by
 * child index, so tile i must stay child i of _scrollTransform, with children ordered image,
 * title, counter, button, and then the model as child 4.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class StoreController : MonoSingleton<StoreController> {

    [SerializeField] private StoreItem[] _items;
    [SerializeField] private GameObject _itemPrefab;
    [SerializeField] private Transform _scrollTransform;
    [SerializeField] private float _itemSeparation = 235;
    [SerializeField] private ScrollSnapZoom _scrollController;
    private RectTransform[] _itemTransforms;

    public StoreItem[] Items
    {
        get { return _items; }
    }

    protected override void Awake()
    {
        base.Awake();
        _itemTransforms = new RectTransform[_items.Length];
        Dictionary<string, StoreItemData> dictionary = PersistenceEngine.Instance.StoreItems;
        for (int i = 0; i < _items.Length; i++)
        {
            // Existing entries are left untouched, so saved unlock state and counters survive;
            // only items new to the saved data get their defaults.
            if (!(dictionary.ContainsKey(_items[i].AchievementID)))
            {
                StoreItemData itemData = new StoreItemData
                {
                    AchievementCounter = _items[i].AchievementCounter,
                    Locked = _items[i].Locked
                };
                dictionary.Add(_items[i].AchievementID, itemData);
            }
            // Assigns the dictionary back through the StoreItems property before the entry is read
            // from it.
            PersistenceEngine.Instance.StoreItems = dictionary;
            StoreItemData storeData = PersistenceEngine.Instance.StoreItems[_items[i].AchievementID];

            GameObject item = Instantiate(_itemPrefab);
            item.transform.SetParent(_scrollTransform, false);

            RectTransform itemTransform = item.GetComponent<RectTransform>();
            _itemTransforms[i] = itemTransform;
            Vector2 pos = itemTransform.anchoredPosition;
            // Each tile is shifted from the prefab's anchored x by its index times the separation;
            // with 235, tile 2 moves 470 units to the right.
            pos.x += _itemSeparation * i;
            itemTransform.anchoredPosition = pos;

            if (_items[i].Prefab != null)
            {
                GameObject model = Instantiate(_items[i].Prefab);
                // Layer 5 is Unity's built-in UI layer. The model is scaled up 2000 times before
                // parenting, and SetParent with false keeps these local values.
                model.layer = 5;
                model.transform.localScale = model.transform.localScale * 2000;
                model.transform.SetParent(item.transform, false);
                // Opaque, with each channel at 0.015, so a locked model shows as a near-black
                // silhouette; UpdateStore turns it white once unlocked.
                Color lockedColor = new Color();
                lockedColor.a = 1;
                lockedColor.r = 15f / 1000f;
                lockedColor.g = 15f / 1000f;
                lockedColor.b = 15f / 1000f;
                if (storeData.Locked)
                {
                    model.GetComponent<MeshRenderer>().material.color = lockedColor;
                }
		        // A tile with a 3D model hides its 2D image; otherwise the item's sprite is shown.
		        item.transform.GetChild(0).GetComponent<Image>().enabled =false;
            } else
                item.transform.GetChild(0).GetComponent<Image>().sprite = _items[i].Sprite;
            
            
            item.transform.GetChild(1).GetComponent<Text>().text = _items[i].AchievementTitle;
            Text counter = item.transform.GetChild(2).GetComponent<Text>();
            if (_items[i].AchievementCounterString != String.Empty)
            {
                // The counter shows only when the item has a suffix string; for example, a count
                // of 12 with the suffix "/50" displays "12/50".
                counter.text = storeData.AchievementCounter.ToString() + _items[i].AchievementCounterString;
            }
            else
            {
                counter.text = String.Empty;
            }

            Button button = item.transform.GetChild(3).GetComponent<Button>();
            if (storeData.Locked)
            {
                button.interactable = false;
            }
            else
            {
                button.interactable = true;
            }

            // Gives the tile's controller its item, so the tile's button can select that theme.
            item.GetComponent<StoreItemController>().Item = _items[i];
        }

        // The scroll controller receives the tile transforms in the same order as _items.
        _scrollController.Items = _itemTransforms;

    }

    public void UpdateStore()
    {
        // Only applies unlocks: a locked entry changes neither its button nor its model color,
        // though its counter is still refreshed.
        for (int i = 0; i < _items.Length; i++)
        {
            StoreItemData storeData = PersistenceEngine.Instance.StoreItems[_items[i].AchievementID];
            if (!(storeData.Locked))
            {
                _scrollTransform.GetChild(i).GetChild(3).GetComponent<Button>().interactable = true;
                if (_items[i].Prefab != null)
                {
                    _scrollTransform.GetChild(i).GetChild(4).GetComponent<MeshRenderer>().material.color = Color.white;
                }
            }
            if (_items[i].AchievementCounterString != String.Empty)
            {
                _scrollTransform.GetChild(i).GetChild(2).GetComponent<Text>().text = storeData.AchievementCounter.ToString() + _items[i].AchievementCounterString;
            }
        }
    }

}
