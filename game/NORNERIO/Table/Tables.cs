using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace NORNERIO.Table
{
    /// <summary>
    /// 【登入】我的Bingo表
    /// </summary>
    [System.Serializable]
    public class Bingo
    {
        /// <summary>
        /// Field names must match the JSON keys exactly, because JsonUtility maps by name. This
        /// class is not listed in TableManager.TableName, so Apply never fills it.
        /// </summary>
        public string name; //活動B-競賽 M-促銷 C-內文廣告名稱
        public string start_time; //開始時間
        public string end_time; //結束時間*時間皆需使用nowbook time
        public string target; //判定條件 C 將會判定Capoo數量 B將會判定寵物收取 盲盒數量 被來訪次數
        public int range_start; //範圍起始 遊戲時會把資料讀取後存起來給玩家(興趣卡與童話卡) 童話卡舉例*童話卡的id=12345 代表抽到5呼叫6456這個設定
        public int range_end; //範圍結束 同上
        public int bonus; //獎勵金額
    }
    /// <summary>
    /// 【登入】Capoo行為表
    /// </summary>
    [System.Serializable]
    public class CapooAction
    {
        /// <summary>
        /// 完整路徑
        /// </summary>
        public string action_name;
        /// <summary>
        /// 全身動作
        /// </summary>
        public string body;
        /// <summary>
        /// 動作是否Loop
        /// </summary>
        public bool body_loop;
        /// <summary>
        /// 面部動作
        /// </summary>
        public string face;
        /// <summary>
        /// 面部動作是否Loop
        /// </summary>
        public bool face_loop;
        /// <summary>
        /// 面部氣泡
        /// </summary>
        public string mood;
        /// <summary>
        /// 面部氣泡是否Loop
        /// </summary>
        public bool mood_loop;
        /// <summary>
        ///身體上方特效
        /// </summary>
        public string effectTop;
        /// <summary>
        /// 身體上方特效是否Loop
        /// </summary>
        public bool effectTop_loop;
        /// <summary>
        /// 身體下方特效
        /// </summary>
        public string effectBot;
        /// <summary>
        /// 身體下方特效是否Loop
        /// </summary>
        public bool effectBot_loop;
        /// <summary>
        /// 頭上氣泡
        /// </summary>
        public string talk;
        /// <summary>
        /// 頭上氣泡是否Loop
        /// </summary>
        public bool talk_loop;
        /// <summary>
        /// 開場特效
        /// </summary>
        public string appear;
        /// <summary>
        /// 開場特效是否Loop
        /// </summary>
        public bool appear_loop;
        /// <summary>
        /// 手上食物
        /// </summary>
        public string food;
        /// <summary>
        /// 手上食物是否Loop
        /// </summary>
        public bool food_loop;
        /// <summary>
        /// 便便
        /// </summary>
        public string poo;
        /// <summary>
        /// 便便是否Loop
        /// </summary>
        public bool poo_loop;
    }
    /// <summary>
    /// 【登入】Capoo產生表
    /// </summary>
    [System.Serializable]
    public class CapooInfo
    {
        /// <summary>
        /// capooid
        /// </summary>
        public string id;
        /// <summary>
        /// capoo名稱no use
        /// </summary>
        public string name;
        /// <summary>
        /// capoo碰撞調整
        /// </summary>
        public string collider_Adjust;
        /// <summary>
        /// 身體路徑
        /// </summary>
        public string body;
        /// <summary>
        /// 身體動作挑選
        /// </summary>
        public string body_Anim;
        /// <summary>
        /// 右手位置 -1=左,+1=右
        /// </summary>
        public int handIndex;
        /// <summary>
        /// 臉部路徑
        /// </summary>
        public string face;
        /// <summary>
        /// 臉部動畫挑選
        /// </summary>
        public string face_Anim;
        /// <summary>
        /// 臉部裝飾路徑
        /// </summary>
        public string face_decoration;
        /// <summary>
        /// 臉部裝飾動畫挑選
        /// </summary>
        public string face_decoration_Anim;
        /// <summary>
        /// 帽子路徑
        /// </summary>
        public string hat;
        /// <summary>
        /// 帽子動畫挑選
        /// </summary>
        public string hat_Anim;
        /// <summary>
        /// 衣服路徑
        /// </summary>
        public string clothes;
        /// <summary>
        /// 衣服動畫挑選
        /// </summary>
        public string clothes_Anim;
        /// <summary>
        /// 背包路徑
        /// </summary>
        public string back;
        /// <summary>
        /// 背包層級調整
        /// </summary>
        public string back_hierarchy;
        /// <summary>
        /// 背包動畫挑選
        /// </summary>
        public string back_Anim;
        /// <summary>
        /// 道具路徑
        /// </summary>
        public string right_hand_item;
        /// <summary>
        /// 道具動畫挑選
        /// </summary>
        public string right_hand_item_Anim;
        /// <summary>
        /// 裝飾特效上路徑(可無)
        /// </summary>
        public string capoo_acc_top;
        /// <summary>
        /// 裝飾特效上動畫挑選
        /// </summary>
        public string capoo_acc_top_Anim;
        /// <summary>
        /// 裝飾特效中路徑(可無)
        /// </summary>
        public string capoo_acc_body;
        /// <summary>
        /// 裝飾特效中動畫挑選
        /// </summary>
        public string capoo_acc_body_Anim;
        /// <summary>
        /// 裝飾特效下路徑(可無)
        /// </summary>
        public string capoo_acc_bot;
        /// <summary>
        /// 裝飾特效下動畫挑選
        /// </summary>
        public string capoo_acc_bot_Anim;
        /// <summary>
        /// 心情特效路徑(可無)
        /// </summary>
        public string mood;
        /// <summary>
        /// 心情特效動畫挑選
        /// </summary>
        public string mood_Anim;
        /// <summary>
        /// 身體下方特效路徑(可無)
        /// </summary>
        public string efx_bot;
        /// <summary>
        /// 身體下方特效挑選
        /// </summary>
        public string efx_bot_Anim;
        /// <summary>
        /// 身體上方特效路徑(可無)
        /// </summary>
        public string efx_top;
        /// <summary>
        /// 身體上方特效挑選
        /// </summary>
        public string efx_top_Anim;
        /// <summary>
        /// 登場特效路徑(可無)
        /// </summary>
        public string efx_appears;
        /// <summary>
        /// 登場特效挑選
        /// </summary>
        public string efx_appears_Anim;
        /// <summary>
        ///頭上氣泡路徑(可無)
        /// </summary>
        public string talk;
        /// <summary>
        /// 頭上氣泡挑選
        /// </summary>
        public string talk_Anim;
        /// <summary>
        /// 手上食物路徑(可無)
        /// </summary>
        public string food;
        /// <summary>
        /// 手上食物挑選
        /// </summary>
        public string food_Anim;
        /// <summary>
        /// 便便路徑(可無)
        /// </summary>
        public string poo;
        /// <summary>
        /// 便便挑選
        /// </summary>
        public string poo_Anim;
    }
    /// <summary>
    /// 【登入】活動事件表
    /// </summary>
    [System.Serializable]
    public class Event
    {

    }

    /// <summary>
    /// 【登入】遊戲伺服器網址表
    /// </summary>
    [System.Serializable]
    public class AppSettings
    {
        /// <summary>
        /// Dev and Public are the only two keys read from the appsettings JSON. Which array gets
        /// used is decided outside this file.
        /// </summary>
        public TableInfo[] Dev;
        public TableInfo[] Public;
    }

    /// <summary>
    /// 【登入】遊戲伺服器網址表下第二層
    /// </summary>
    [System.Serializable]
    public class TableInfo
    {
        /// <summary>
        /// 帳號伺服器網址
        /// </summary>
        public string accountServerUrl;
        /// <summary>
        /// 遊戲伺服器網址
        /// </summary>
        public string gameServerUrl;
        /// <summary>
        /// 客戶端版本號
        /// </summary>
        public string ClientVersion;
        /// <summary>
        /// Addressable下載路徑
        /// </summary>
        public string AddressablePath;
        /// <summary>
        /// Addressable版號
        /// </summary>
        public string AddressableVer;
        /// <summary>
        /// Table下載路徑
        /// </summary>
        public string TablePath;
        /// <summary>
        /// Table版號
        /// </summary>
        public string TableVer;
        /// <summary>
        /// MailTable下載路徑
        /// </summary>
        public string MailPath;
        /// <summary>
        /// 以下為實際下載網址前綴
        /// </summary>
        public string ArchieveUrl;
        /// <summary>
        /// 實際下載網址前綴
        /// </summary>
        public string DownloadUrl;
        /// <summary>
        /// 下載伺服器 0:正式 1:測試環境 , 3:TTB-1,4:TTB-2
        /// </summary>
        public int Status;
    }
    /// <summary>
    /// 【登入】遊戲參數表
    /// </summary>
    [System.Serializable]
    public class GameParameter
    {
        /// <summary>
        /// 等待時間(秒)-min*NO_purpose
        /// </summary>
        public int idleTimeMin;
        /// <summary>
        /// 等待時間(秒)-max*NO_purpose
        /// </summary>
        public int idleTimeMax;
        /// <summary>
        /// 飢餓機率-不可超過100
        /// </summary>
        public int hungryProbability;
        /// <summary>
        /// 大便機率-不可超過100
        /// </summary>
        public int pooProbability;
        /// <summary>
        /// 無動作機率-不可超過100
        /// </summary>
        public int idleProbability;
        /// <summary>
        /// 行走機率-不可超過100
        /// </summary>
        public int walkProbability;
        /// <summary>
        /// 跑步機率-不可超過100
        /// </summary>
        public int runProbability;
        /// <summary>
        /// 暴走機率-不可超過100
        /// </summary>
        public int wildProbability;
        /// <summary>
        /// 行走速度
        /// </summary>
        public int walkSpeed;
        /// <summary>
        /// 跑速度
        /// </summary>
        public float runSpeed;
        /// <summary>
        /// 暴走速度
        /// </summary>
        public float wildSpeed;
        /// <summary>
        /// 走路活動半徑
        /// </summary>
        public int walkRadius;
        /// <summary>
        /// 跑步活動半徑
        /// </summary>
        public int runRadius;
        /// <summary>
        /// 暴走活動半徑
        /// </summary>
        public int wildRadius;
        /// <summary>
        /// 一段動作中的重播次數上限
        /// </summary>
        public int stayActionNumberMax;
        /// <summary>
        /// The JSON key has to be spelled exactly "stayActionDuration". A renamed field silently
        /// keeps its default of 0 after FromJsonOverwrite.
        /// </summary>
        public int stayActionDuration;
        /// <summary>
        /// 客戶端螢幕最大顯示角色數
        /// </summary>
        public int displayCharacterMaxNumber;
        /// <summary>
        /// 記錄遊戲時間的間隔秒數
        /// </summary>
        public int countGameTimeInterval;
        /// <summary>
        /// Capoo上限扭蛋數量*NO_purpose
        /// </summary>
        public int maxGachaCount;
    }
    /// <summary>
    /// 【整備】Capoo預設配方
    /// </summary>
    [System.Serializable]
    public class CapooCode
    {
        /// <summary>
        /// This single string is the whole row. Both the CapooDefaultSet and CapooBasicSet tables
        /// deserialize into this type and are indexed by it.
        /// </summary>
        public string capoo_code;
    }
    /// <summary>
    /// 【整備】Capoo升級扭蛋組合
    /// </summary>
    [System.Serializable]
    public class CapooUpgradeSet
    {
        /// <summary>
        /// 【整備】Capoo升級扭蛋編號
        /// </summary>
        public string productCode;
        /// <summary>
        /// Parsed by CapooUpgradeSetHelper.GetByStartTime with the exact pattern
        /// "yyyy/MM/dd:HH:mm:ss" in the invariant culture. Any other layout throws FormatException
        /// when that method runs.
        /// </summary>
        public string startTime;
        /// <summary>
        /// Read by no helper in these files; it is kept as the raw string from the table.
        /// </summary>
        public string endTime;
        /// <summary>
        /// Read by no helper in these files; it is kept as the raw string from the table.
        /// </summary>
        public string unlockCapoo;
    }

    /// <summary>
    /// 【整備】遊戲時間
    /// </summary>
    [System.Serializable]
    public class GameTimeTable
    {
        /// <summary>
        /// 顯示文字的Key
        /// </summary>
        public string id;
        /// <summary>
        /// 遊戲時間(分)
        /// </summary>
        public string GameTime;
    }

    /// <summary>
    /// 【表格】Const表格
    /// </summary>
    [System.Serializable]
    public class ConstString
    {
        /// <summary>
        /// Const
        /// </summary>
        public string id;
        /// <summary>
        /// 英文
        /// </summary>
        public string en;
        /// <summary>
        /// 正體中文
        /// </summary>
        public string zh_tw;
    }
    /// <summary>
    /// 【表格】成就名稱表
    /// </summary>
    [System.Serializable]
    public class AchievementNamesTable
    {
        /// <summary>
        /// No helper indexes this table, because TableManager.SetHelper has no case for
        /// AchievementNames. Rows are reached only through
        /// TableManager.Instance.achievementnamesTable.
        /// </summary>
        public string type;
        public string id;
        public string title;
        public string desc;
        public string icon_url;
        /// <summary>
        /// Unsigned, so a negative number in the JSON cannot be represented here.
        /// </summary>
        public uint unlock_number;
    }

    /// <summary>
    /// 【表格】Capoo名稱表
    /// </summary>
    [System.Serializable]
    public class CapooName
    {
        /// <summary>
        /// 必須與Capoo產生器表格R欄*即CapooInfo的id相同
        /// </summary>
        public string collectID;
        /// <summary>
        /// 英文
        /// </summary>
        public string en;
        /// <summary>
        /// 正體中文
        /// </summary>
        public string zh_tw;
    }
    /// <summary>
    /// 【表格】語言表
    /// </summary>
    [System.Serializable]
    public class CountryCode
    {
        /// <summary>
        /// Filled only by TableManager.ReadCountryCodeTable from a local TextAsset. No helper
        /// builds an index over it.
        /// </summary>
        public string abbreviation;
        public string Name_zh_tw;
        public string Name_en;
        /// <summary>
        /// Numeric, unlike the string keys used by the other tables.
        /// </summary>
        public int code;
    }
}
