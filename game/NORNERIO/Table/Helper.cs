/*
 * Turns the table arrays held by TableManager.Instance into lookups keyed by one column of each
 * row, so game code can fetch a row by key instead of scanning the array. TableManager calls a
 * table's SetHelper right after a download has overwritten that table's array, and the matching
 * GetByID then reads the static dictionary that SetHelper filled. Each helper keeps its state in
 * static fields shared by the whole process, so lookups only see data once SetHelper has run. A
 * missing key yields null, or default(T) for the generic helper, rather than an exception.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

namespace NORNERIO.Table
{
    /// <summary>
    /// Maps an array position to its element; because the dictionary is static, each closed type
    /// such as Helper&lt;int&gt; and Helper&lt;string&gt; keeps its own separate map.
    /// </summary>
    public class Helper<T>
    {
        static private Dictionary<int, T> IDToItem;
        /// <summary>
        /// Builds a new dictionary on every call, so it replaces the previous map rather than
        /// extending it; for an array of three items the keys are 0, 1 and 2. The dictionary is
        /// created only here, so this must run before GetByID.
        /// </summary>
        static public void SetHelper(T[] array)
        {
            int i = 0;
            IDToItem = new Dictionary<int, T>();
            foreach (var item in array)
            {
                IDToItem.Add(i, item);
                ++i;
            }
        }
        /// <summary>
        /// Returns the element at that position, or default(T) (null for reference types, 0 for
        /// int) when the id is negative or past the end of the last array passed in.
        /// </summary>
        static public T GetByID(int id)
        {
            T ret;
            if (IDToItem.TryGetValue(id, out ret))
            {
                return ret;
            }
            return default(T);
        }
    }
    /// <summary>
    /// 【登入】遊戲伺服器網址
    /// </summary>
    public class AppSettingsHelper
    {
        /// <summary>
        /// Only checks that the settings object is present and logs an error if not; no lookup is
        /// built, so its Dev and Public lists are read straight from the field.
        /// </summary>
        public static void SetHelper()
        {
            if (TableManager.Instance.appsettingsTable == null)
            {
                Debug.LogError("AppSettings Table is null");
                return;
            }
        }
    }
    /// <summary>
    /// 【登入】遊戲參數表
    /// </summary>
    public class GameParameterHelper
    {
        public static void SetHelper()
        {
            // The array starts out empty in TableManager, so a length of zero means the downloaded
            // JSON carried no rows; nothing else is built from this table.
            if (TableManager.Instance.gameparameterTable.Length == 0)
            {
                Debug.LogError("GameParameter Table Length = 0");
                return;
            }
        }
    }
    /// <summary>
    /// 【整備】Capoo預設配方
    /// </summary>
    public class CapooDefaultSetHelper
    {
        /// <summary>
        /// Keyed by capoo_code. The dictionary is created once and never cleared, so a later load
        /// of the same table adds to the earlier rows.
        /// </summary>
        static readonly private Dictionary<string, CapooCode> IDToItem = new Dictionary<string, CapooCode>();
        public static void SetHelper()
        {
            var Table = TableManager.Instance.capoodefaultsetTable;
            if (Table.Length == 0)
            {
                Debug.LogError("CapooDefaultSet Table Length = 0");
                return;
            }
            // When two rows share a key the first one kept wins and later ones are only logged,
            // e.g. rows 0 and 3 with the same capoo_code leave row 0 in the map and log index 3. A
            // null key makes ContainsKey throw.
            for (int i = 0; i < Table.Length; ++i)
            {
                if (!IDToItem.ContainsKey(Table[i].capoo_code))
                {
                    IDToItem.Add(Table[i].capoo_code, Table[i]);
                }
                else
                {
                    Debug.Log("CapooDefaultSetHelper.IDToItem duplicate key : " + i + "th data, " + Table[i].capoo_code);
                }
            }
        }
        /// <summary>
        /// Returns null for a key never loaded; keys match exactly and case-sensitively, as
        /// Dictionary&lt;string, T&gt; does by default.
        /// </summary>
        public static CapooCode GetByID(string id)
        {
            CapooCode ret;
            if (IDToItem.TryGetValue(id, out ret))
            {
                return ret;
            }
            return null;
        }
    }
    /// <summary>
    /// 【整備】Capoo基礎數值
    /// </summary>
    public class CapooBasicSetHelper
    {
        /// <summary>
        /// Same scheme as the default set helper, filled from capoobasicsetTable into a separate
        /// map of CapooCode rows.
        /// </summary>
        static readonly private Dictionary<string, CapooCode> IDToItem = new Dictionary<string, CapooCode>();
        public static void SetHelper()
        {
            var Table = TableManager.Instance.capoobasicsetTable;
            if (Table.Length == 0)
            {
                Debug.LogError("CapooBasicSet Table Length = 0");
                return;
            }
            for (int i = 0; i < Table.Length; ++i)
            {
                if (!IDToItem.ContainsKey(Table[i].capoo_code))
                {
                    IDToItem.Add(Table[i].capoo_code, Table[i]);
                }
                else
                {
                    Debug.Log("CapooBasicSetHelper.IDToItem duplicate key : " + i + "th data, " + Table[i].capoo_code);
                }
            }
        }
        public static CapooCode GetByID(string id)
        {
            CapooCode ret;
            if (IDToItem.TryGetValue(id, out ret))
            {
                return ret;
            }
            return null;
        }
    }
    /// <summary>
    /// 【整備】Capoo升級扭蛋組合
    /// </summary>
    public class CapooUpgradeSetHelper
    {
        /// <summary>
        /// Keyed by productCode; whole rows are kept so GetByStartTime can read each startTime
        /// string.
        /// </summary>
        static readonly private Dictionary<string, CapooUpgradeSet> IDToItem = new Dictionary<string, CapooUpgradeSet>();
        static readonly private List<System.DateTime> StartTimeToItem = new List<System.DateTime>();
        public static void SetHelper()
        {
            var Table = TableManager.Instance.capooupgradesetTable;
            if (Table.Length == 0)
            {
                Debug.LogError("CapooUpgradeSet Table Length = 0");
                return;
            }
            for (int i = 0; i < Table.Length; ++i)
            {
                if (!IDToItem.ContainsKey(Table[i].productCode))
                {
                    IDToItem.Add(Table[i].productCode, Table[i]);
                }
                else
                {
                    Debug.Log("CapooUpgradeSetHelper.IDToItem duplicate key : " + i + "th data, " + Table[i].productCode);
                }
            }
        }
        public static CapooUpgradeSet GetByID(string id)
        {
            CapooUpgradeSet ret;
            if (IDToItem.TryGetValue(id, out ret))
            {
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Collects the productCode of every loaded upgrade set whose shifted start time lies
        /// before the given time; order follows dictionary enumeration, and the list is empty when
        /// nothing is loaded or nothing has started.
        /// </summary>
        public static List<string> GetByStartTime(System.DateTime time)
        {
            var ret = new List<string>();
            var dateFormat = "yyyy/MM/dd:HH:mm:ss";

            foreach (System.Collections.Generic.KeyValuePair<string, CapooUpgradeSet> kvp in IDToItem)
            {
                // The string must match the pattern exactly, with a colon between date and hour,
                // or ParseExact throws FormatException and the whole call fails. Eight hours are
                // then added, so a startTime of 00:00:00 counts as 08:00:00 the same day. DateTime
                // comparison looks only at ticks, so the Kind of the passed time is ignored.
                var cmp = System.DateTime.ParseExact(kvp.Value.startTime, dateFormat, CultureInfo.InvariantCulture).AddHours(8);
                // Strictly greater: a time equal to the shifted start is not included.
                if (time > cmp)
                {
                    ret.Add(kvp.Key);
                }
            }
            return ret;
        }
    }
    /// <summary>
    /// 【整備】遊戲時間
    /// </summary>
    public class GameTimeHelper
    {
        /// <summary>
        /// Keyed by id; GameTime stays the raw string from the table.
        /// </summary>
        static readonly private Dictionary<string, GameTimeTable> IDToItem = new Dictionary<string, GameTimeTable>();
        public static void SetHelper()
        {
            var Table = TableManager.Instance.gametimeTable;
            if (Table.Length == 0)
            {
                Debug.LogError("GameTime Table Length = 0");
                return;
            }
            for (int i = 0; i < Table.Length; ++i)
            {
                if (!IDToItem.ContainsKey(Table[i].id))
                {
                    IDToItem.Add(Table[i].id, Table[i]);
                }
                else
                {
                    Debug.Log("GameTimeHelper.IDToItem duplicate key : " + i + "th data, " + Table[i].id);
                }
            }
        }
        public static GameTimeTable GetByID(string id)
        {
            GameTimeTable ret;
            if (IDToItem.TryGetValue(id, out ret))
            {
                return ret;
            }
            return null;
        }
    }
    /// <summary>
    /// 【表格】Const表格
    /// </summary>
    public class ConstStringHelper
    {
        /// <summary>
        /// Keyed by id; the row is returned whole with both its en and zh_tw texts.
        /// </summary>
        static readonly private Dictionary<string, ConstString> IDToItem = new Dictionary<string, ConstString>();
        public static void SetHelper()
        {
            var Table = TableManager.Instance.conststringTable;
            if (Table.Length == 0)
            {
                Debug.LogError("ConstString Table Length = 0");
                return;
            }
            for (int i = 0; i < Table.Length; ++i)
            {
                if (!IDToItem.ContainsKey(Table[i].id))
                {
                    IDToItem.Add(Table[i].id, Table[i]);
                }
                else
                {
                    Debug.Log("ConstStringHelper.IDToItem duplicate key : " + i + "th data, " + Table[i].id);
                }
            }
        }
        public static ConstString GetByID(string id)
        {
            ConstString ret;
            if (IDToItem.TryGetValue(id, out ret))
            {
                return ret;
            }
            return null;
        }
    }
    /// <summary>
    /// 【表格】CapooInfo產生表
    /// </summary>
    public class CapooInfoHelper
    {
        static readonly private Dictionary<string, CapooInfo> IDToItem = new Dictionary<string, CapooInfo>();
        public static void SetHelper()
        {
            var Table = TableManager.Instance.capooinfoTable;
            if (Table.Length == 0)
            {
                Debug.LogError("CapooGenerate Table Length = 0");
                return;
            }
            for (int i = 0; i < Table.Length; ++i)
            {
                if (!IDToItem.ContainsKey(Table[i].id))
                {
                    IDToItem.Add(Table[i].id, Table[i]);
                }
                else
                {
                    Debug.Log("CapooGenerateSetHelper.IDToItem duplicate key : " + i + "th data, " + Table[i].id);
                }
            }
        }
        public static CapooInfo GetByID(string id)
        {
            CapooInfo ret;
            if (IDToItem.TryGetValue(id, out ret))
            {
                return ret;
            }
            return null;
        }
    }
    /// <summary>
    /// 【表格】CapooAction行為表
    /// </summary>
    public class CapooActionHelper
    {
        static readonly private Dictionary<string, CapooAction> IDToItem = new Dictionary<string, CapooAction>();
        public static void SetHelper()
        {
            var Table = TableManager.Instance.capooactionTable;
            if (Table.Length == 0)
            {
                Debug.LogError("CapooGenerate Table Length = 0");
                return;
            }
            for (int i = 0; i < Table.Length; ++i)
            {
                // Keyed by action_name rather than an id column, so GetByID here expects an action
                // name.
                if (!IDToItem.ContainsKey(Table[i].action_name))
                {
                    IDToItem.Add(Table[i].action_name, Table[i]);
                }
                else
                {
                    Debug.Log("CapooActionHelper.IDToItem duplicate key : " + i + "th data, " + Table[i].action_name);
                }
            }
        }
        public static CapooAction GetByID(string id)
        {
            CapooAction ret;
            if (IDToItem.TryGetValue(id, out ret))
            {
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Returns every loaded action name that contains key as an ordinal, case-sensitive
        /// substring, e.g. key walk matches walk and a/walk_2 but not Walk. An empty key matches
        /// all names; a null key makes Contains throw ArgumentNullException.
        /// </summary>
        public static List<string> GetByKey(string key)
        {
            List<string> listKeyValue = new List<string>();
            foreach (CapooAction cpAction in IDToItem.Values)
            {
                if (cpAction.action_name.Contains(key))
                {
                    listKeyValue.Add(cpAction.action_name);
                }
            }
            return listKeyValue;
        }
    }
    /// <summary>
    /// 【表格】Capoo名稱表
    /// </summary>
    public class CapooNameHelper
    {
        static readonly private Dictionary<string, CapooName> IDToItem = new Dictionary<string, CapooName>();
        public static void SetHelper()
        {
            var Table = TableManager.Instance.capoonameTable;
            if (Table.Length == 0)
            {
                Debug.LogError("CapooName Table Length = 0");
                return;
            }
            for (int i = 0; i < Table.Length; ++i)
            {
                // Keyed by collectID; nothing here checks that it matches a loaded CapooInfo id.
                if (!IDToItem.ContainsKey(Table[i].collectID))
                {
                    IDToItem.Add(Table[i].collectID, Table[i]);
                }
                else
                {
                    Debug.Log("CapooNameHelper.IDToItem duplicate key : " + i + "th data, " + Table[i].collectID);
                }
            }
        }
        public static CapooName GetByID(string id)
        {
            CapooName ret;
            if (IDToItem.TryGetValue(id, out ret))
            {
                return ret;
            }
            return null;
        }
    }
}
