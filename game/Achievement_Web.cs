/*
 * Start parses two JSON text assets into lookup tables, one of achievements by id and one of
 * localized strings by code, then builds 13 pages of 5 emblems with fillPage and logs the pages as
 * JSON. fillPage reads both tables, so it depends on Start having filled them first. Each page
 * takes its description and method text from its first achievement, and each emblem gets its id,
 * icon name, font names and unlock number.
 */
using NORNERIO.Table;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class Achievement_Web : MonoBehaviour
{
    public TextAsset achievementData;
    public TextAsset achieve_string;

    public Dictionary<int, Game_Achievement> game_Achievement = new Dictionary<int, Game_Achievement>();
    public Dictionary<string, Game_AchieveString> game_AchieveString = new Dictionary<string, Game_AchieveString>();

    public class Game_Achievement
    {
        public string type;
        public int id;
        public string title;
        public string desc;
        public string method;
        public int unlock_number;
    }

    public class Game_AchieveString
    {
        public string code;
        public string zh_tw;
        public string en;
    }


    public class languageObj
    {
        public string tw;
        public string en;
    }


    class popPage
    {
        public languageObj desc;
        public languageObj method;
        public emblem[] emblem_data;
    }

    class emblem
    {
        public int id;
        public int unlock_number;
        public string icon;
        public languageObj font;
    }

    /// <summary>
    /// A page's ids are consecutive, starting at pageNum * achLength + 1. Page 2 with 5 entries
    /// covers ids 11 to 15, with icons "emblem_03_1" to "emblem_03_5".
    /// </summary>
    void fillPage(int pageNum, int achLength, popPage page)
    {
        page.emblem_data = new emblem[achLength];

        for (int i = 0; i < achLength; i++)
        {
            page.emblem_data[i] = new emblem();
        }


        var idNum = (pageNum * achLength) + 1;

        page.desc = new languageObj();
        page.method = new languageObj();

        // Both texts come from the page's first id only; a missing achievement id or string code
        // throws KeyNotFoundException from the dictionary indexer.
        page.desc.tw = game_AchieveString[game_Achievement[idNum].desc].zh_tw;
        page.desc.en = game_AchieveString[game_Achievement[idNum].desc].en;

        page.method.tw = game_AchieveString[game_Achievement[idNum].method].zh_tw;
        page.method.en = game_AchieveString[game_Achievement[idNum].method].en;


        for (int i = 0; i < achLength; i++)
        {
            page.emblem_data[i].id = idNum + i;
            page.emblem_data[i].icon = "emblem_" + (pageNum + 1).ToString("D2") + "_" + (i + 1).ToString();

            page.emblem_data[i].font = new languageObj();
            page.emblem_data[i].font.tw = "font_emblem_" + (pageNum + 1).ToString("D2") + "_" + (i + 1).ToString() + "_tw";
            page.emblem_data[i].font.en = "font_emblem_" + (pageNum + 1).ToString("D2") + "_" + (i + 1).ToString() + "_en";
            // The unlock number is read per emblem, so every id on the page must be in
            // game_Achievement.
            page.emblem_data[i].unlock_number = game_Achievement[idNum + i].unlock_number;
        }

    }

    void Start()
    {
        //產表
        var texts = JsonConvert.DeserializeObject<Game_Achievement[]>(achievementData.text);
        var strs = JsonConvert.DeserializeObject<Game_AchieveString[]>(achieve_string.text);

        foreach (var t in texts)
        {
            // Indexer assignment keeps the last entry when ids or codes repeat, instead of
            // throwing as Add would.
            game_Achievement[t.id] = t;
        }

        foreach (var s in strs)
        {
            game_AchieveString[s.code] = s;
        }



        //填表
        var pageNum = 13;
        // With 13 pages of 5, ids 1 through 65 must all be present or fillPage throws.
        popPage[] pages = new popPage[pageNum];

        for (int i = 0; i < pageNum; i++)
        {
            pages[i] = new popPage();
            fillPage(i, 5, pages[i]);
        }

        // The built pages are only logged, not stored on the component.
        Debug.Log(JsonConvert.SerializeObject(pages));

    }

}
