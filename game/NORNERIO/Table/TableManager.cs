/*
 * Holds every game table as a field on one shared instance and refreshes them from JSON. A
 * coroutine downloads a file, Apply overwrites the matching field, then SetHelper rebuilds that
 * table's lookup in the helpers, in that order because each helper reads the field Apply just
 * wrote. The country code table comes from a bundled TextAsset and gets only the Apply step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace NORNERIO.Table
{
    public class TableManager
    {
        /// <summary>
        /// Enum names double as file names: lowercased they name the .json file and, with Table
        /// appended, the field Apply writes, so renaming a member or field stops that table
        /// loading.
        /// </summary>
        public enum TableName
        {
            appsettings,
            GameParameter,
            CapooDefaultSet,
            CapooBasicSet, 
            CapooUpgradeSet,
            GameTime,
            ConstString,
            CapooInfo,
            CapooAction,
            AchievementNames,
            CapooName,
            CountryCodes,
        }
        /// <summary>
        /// 獲取表格文件名字
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetTableFileName(TableName name)
        {
            // e.g. CapooUpgradeSet gives capooupgradeset, which Apply turns into the field name
            // capooupgradesetTable.
            return name.ToString().ToLower();
        }
        /// <summary>
        /// 表格載入之後，給用對應的方式處理
        /// </summary>
        /// <param name="json"></param>
        public static void Apply(TableName name, string json)
        {
            // JsonUtility cannot read a bare top-level array, so the payload is wrapped as one
            // field of an object: a GameParameter download [ {...} ] becomes
            // {"gameparameterTable":[ {...} ]}. FromJsonOverwrite replaces only fields named in
            // the JSON, so other tables keep their data.
            JsonUtility.FromJsonOverwrite("{\"" + GetTableFileName(name) + "Table" + "\":" + json + "}", Instance);
        }
        /// <summary>
        /// 檢驗表格資料存在於遊戲中
        /// </summary>
        public static void SetHelper(TableName name)
        {
            // AchievementNames and CountryCodes have no case, so nothing is built for them and
            // their arrays are read directly.
            switch (name)
            {
                case TableName.appsettings:
                    AppSettingsHelper.SetHelper();
                    break;
                case TableName.GameParameter:
                    GameParameterHelper.SetHelper();
                    break;
                case TableName.CapooDefaultSet:
                    CapooDefaultSetHelper.SetHelper();
                    break;
                case TableName.CapooBasicSet:
                    CapooBasicSetHelper.SetHelper();
                    break;
                case TableName.CapooUpgradeSet:
                    CapooUpgradeSetHelper.SetHelper();
                    break;
                case TableName.GameTime:
                    GameTimeHelper.SetHelper();
                    break;
                case TableName.ConstString:
                    ConstStringHelper.SetHelper();
                    break;
                case TableName.CapooInfo:
                    CapooInfoHelper.SetHelper();
                    break;
                case TableName.CapooAction:
                    CapooActionHelper.SetHelper();
                    break;
                case TableName.CapooName:
                    CapooNameHelper.SetHelper();
                    break;
            }
        }
        /// <summary>
        /// 下載並強制寫入表格
        /// </summary>
        /// <param name="filePath">網址路徑</param>
        /// <param name="fileVersion">VersionInfoTable的版號 實際已null</param>
        /// <param name="fileName">載入後命名路徑</param>
        /// <param name="name">TableName的enum值</param>
        /// <param name="FailAction">下載失敗時的處理</param>
        /// <param name="action ">下載完成後想進行的其他動作</param>
        /// <returns></returns>
        public IEnumerator _LoadData(string filePath, string fileVersion, string fileName, TableName name, UnityAction FailAction = null, UnityAction action = null)
        {
            //生成遠程文件的 URL，使用當前時間的 Times Ticks 以確保文件被重新下載*不做快取
            long Times = (long)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds * 100d);
            //拼接表格URL路徑
            var url = $"{filePath}{fileVersion}/{fileName}.json?{Times}";
            // The query value counts hundredths of a second since 1970 UTC, e.g. 1.5 s gives 150.
            // The URL is filePath, fileVersion, a slash, then fileName.json, so filePath must end
            // with its own separator.
            using (UnityWebRequest www = UnityWebRequest.Get(url))
            {
                // Pauses until the request finishes; the using block disposes the request on every
                // exit, including yield break.
                yield return www.SendWebRequest();
                // On failure Apply and SetHelper are skipped, so the table keeps its previous
                // contents and only FailAction runs.
                if (www.isHttpError || www.isNetworkError)
                {
                    UnityEngine.Debug.LogError($"Error\n{fileName}.json\n{www.downloadHandler.text}");
                    FailAction?.Invoke();
                    yield break;
                }
                //接收回傳的資料，寫入表格檔
                var json = www.downloadHandler.text;
                //寫入表格檔
                Apply(name, json);
                //再次拿回本地端檔案，實作驗證程式
                SetHelper(name);
                //下載進行其他動作
                action?.Invoke();
            }
        }
        /// <summary>
        /// 指定路徑下載表格
        /// </summary>
        /// <param name="filePath">網址絕對路徑</param>
        /// <param name="fileName">需要存取的檔案名稱</param>
        /// <param name="name">需要存取的檔案名稱</param>
        /// <param name="FailAction">載入失敗要做的事情</param>
        /// <param name="action">載入成功要做的事情</param>
        /// <returns></returns>
        public IEnumerator LoadPathData(string filePath, string fileName, TableName name, UnityAction FailAction = null, UnityAction action = null)
        {
            //生成遠程文件的 URL，使用當前時間的 Times Ticks 以確保文件被重新下載
            long Times = (long)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds * 100d);
            //拼接表格URL路徑
            var url = $"{filePath}{fileName}.json?{Times}";
            using (UnityWebRequest www = UnityWebRequest.Get(url))
            {
                // Same flow as _LoadData, but the URL has no version folder.
                yield return www.SendWebRequest();
                if (www.isHttpError || www.isNetworkError)
                {
                    UnityEngine.Debug.LogError($"Error\n{fileName}.json\n{www.downloadHandler.text}");
                    FailAction?.Invoke();
                    yield break;
                }
                //接收回傳的資料，寫入表格檔
                var json = www.downloadHandler.text;
                //寫入表格檔
                Apply(name, json);
                //再次拿回本地端檔案，實作驗證程式
                SetHelper(name);
                //下載進行其他動作
                action?.Invoke();
            }
        }
        /// <summary>
        /// 讀取國碼表格
        /// </summary>
        /// <param name="countryCodeTableFile"></param>
        public static void ReadCountryCodeTable(TextAsset countryCodeTableFile)
        {
            //讀取表格檔
            string json = countryCodeTableFile.text;
            //防空
            if (!string.IsNullOrEmpty(json))
            {
                //載入與記憶
                Apply(TableName.CountryCodes, json);
            }
        }
        #region 表格宣告區
        /// <summary>
        /// Created once on first use of the class; every helper and loader reads and writes this
        /// one object.
        /// </summary>
        private static readonly TableManager instance = new TableManager();
        public static TableManager Instance { get { return instance; } }

        /// <summary>
        /// A single object with Dev and Public lists rather than an array, so its JSON must be an
        /// object.
        /// </summary>
        public AppSettings appsettingsTable = new AppSettings();
        /// <summary>
        /// Arrays start empty rather than null so the helpers' Length checks work before any
        /// download.
        /// </summary>
        public GameParameter[] gameparameterTable = new GameParameter[0] { };
        public CapooCode[] capoodefaultsetTable = new CapooCode[0] { };
        public CapooCode[] capoobasicsetTable = new CapooCode[0] { };
        public CapooUpgradeSet[] capooupgradesetTable = new CapooUpgradeSet[0] { };
        public GameTimeTable[] gametimeTable = new GameTimeTable[0] { };
        public ConstString[] conststringTable = new ConstString[0] { };
        public CapooInfo[] capooinfoTable = new CapooInfo[0] { };
        public CapooAction[] capooactionTable = new CapooAction[0] { };
        public AchievementNamesTable[] achievementnamesTable = new AchievementNamesTable[0] { };
        public CapooName[] capoonameTable = new CapooName[0] { };
        public CountryCode[] countrycodesTable = new CountryCode[0] { };

        #endregion
    }
}
