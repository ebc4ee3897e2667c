/*
 * Shows a scrollable list of MyListItemModel entries. The adapter keeps the entries in Data, and
 * its public methods replace the whole list. View holders bound to item prefabs write each model's
 * data, country name and '+'-prefixed code into the prefab's components as rows are created or
 * recycled.
 */
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using System.Collections.Generic;
using Com.TheFallenGames.OSA.DataHelpers;
using frame8.Logic.Misc.Other.Extensions;

namespace Alien
{
    public class CountryListAdapter : OSA<BaseParamsWithPrefab, MyListItemViewsHolder>
    {
        public SimpleDataHelper<MyListItemModel> Data { get; private set; }

        protected override void Start()
        {
            // Data may already exist if GenerateMyGroupListNode ran before Start, and keeping it
            // avoids discarding that list.
            if (Data == null)
                Data = new SimpleDataHelper<MyListItemModel>(this, true);

            base.Start();
        }

        public void GenerateMyGroupListNode(List<MyListItemModel> currentDataList)
        {
            // Data is created here as well, so this method can run before Start.
            // RefreshGroupsListData has no such check and needs Data to exist already.
            if (Data == null)
                Data = new SimpleDataHelper<MyListItemModel>(this, true);

            Data.List.Clear();
            Data.ResetItems(currentDataList, false);
            Data.NotifyListChangedExternally();
        }

        public void RefreshGroupsListData(List<MyListItemModel> currentDataList)
        {
            Data.ResetItems(currentDataList, false);
            Data.NotifyListChangedExternally();
        }

        #region OSA implementation
        protected override MyListItemViewsHolder CreateViewsHolder(int itemIndex)
        {
            var instance = new MyListItemViewsHolder();
            instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex, true, true);
            return instance;
        }


        protected override void UpdateViewsHolder(MyListItemViewsHolder newOrRecycled)
        {
            // This runs for new and recycled holders alike, so UpdateViews must overwrite every
            // view instead of relying on earlier contents.
            var model = Data[newOrRecycled.ItemIndex];
            newOrRecycled.UpdateViews(model);
        }
        #endregion
    }

    #region view holder
    /// <summary>
    /// This class keeps references to the UI views inside each instantiated prefab stored in CountryListAdapter
    /// </summary>
    public class MyListItemViewsHolder : BaseItemViewsHolder
    {
        public CountryListAdapterItem item;
        public TMPro.TMP_Text countryName;
        public TMPro.TMP_Text countryCode;

        // Retrieving the views from the item's root GameObject
        public override void CollectViews()
        {
            base.CollectViews();

            // Children are looked up by name under the item's root, so the prefab needs children
            // named CountryNameText and CountryCodeText for UpdateViews to work.
            root.GetComponentAtPath("CountryNameText", out countryName);
            root.GetComponentAtPath("CountryCodeText", out countryCode);

            item = root.GetComponent<CountryListAdapterItem>();
        }

        public void UpdateViews(MyListItemModel model)
        {
            item.SetData(model.countryCode);
            countryName.text = model.countryCode.Name_en;
            // The numeric code is shown with a plus sign; for example, code 44 becomes "+44".
            countryCode.text = "+" + model.countryCode.code.ToString();
        }
    }
    #endregion
}
