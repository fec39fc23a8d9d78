/*
 * Inspector references for the disk manager screen: the item prefab, the empty-state and
 * delete-all objects, the scroll visibility notifier, the three content categories and the
 * confirmation dialog that DiskMgrController fills and toggles.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DiskMgrComponents : MonoBehaviour
{
    #region Struct Dialog

    [Serializable]
    public struct DeleteDialog
    {
        public GameObject go;
        public CanvasGroup canvasGroup;
        public Image iconForDelete;
        public Image iconForCancel;
        public GameObject caseDeleteItem;
        public GameObject caseCancelItem;
        /// <summary>
        /// OpenDialog shows exactly one of the three case objects, the one matching the DialogType.
        /// </summary>
        public GameObject caseDeleteAll;
    }

    [Serializable]
    public struct ItemCategories
    {
        [Serializable]
        public struct ItemCategory
        {
            public GameObject container;
            public Transform list;
            /// <summary>
            /// Rows of this category: CreateItem adds to it, DeleteItem removes from it, and
            /// RefreshUI hides the container when it is empty.
            /// </summary>
            public List<DiskItemController> items;
        }

        public ItemCategory games;
        public ItemCategory videos;
        public ItemCategory playlists;
    }

    #endregion


    #region Attributes

    public GameObject itemPrefab;
    public GameObject noItems;
    public GameObject deleteAllButton;

    public ScrollNotifyVisible scrollNotifyVisible;

    public ItemCategories itemCategories;

    public DeleteDialog dialog;

    #endregion
}
