/*
 * Drives startup as one coroutine: it fades the logos, loads appsettings and then every other
 * table with a loading panel shown, stops on a hint if any load failed, asks for a language only
 * when none is saved, and then verifies the saved token to pick the next scene.
 */
using System;
using System.Collections;
using NORNERIO.Table;
using UnityEngine;

/// <summary>
/// The first scene: plays the logos, downloads the tables, offers the first language choice, then
/// goes on to the login (or, with a saved token that still verifies, straight into the game).
/// </summary>
public class GameBoot : MonoBehaviour
{
    /// <summary>Where appsettings.json is downloaded from; set by the start.</summary>
    public string tablesUrl;
    public FadingScreen fadingScreen;
    public DefaultLanguageSelectController defaultLanguageSelectController;
    public HintSimpleView hintSimpleView;

    private IEnumerator Start()
    {
        yield return fadingScreen.DoFade(fadingScreen.fadingCanvasLogos);
        fadingScreen.LoadingPanel.SetActive(true);

        bool failed = false;
        // Each loader calls this on failure; the flag is checked before each next table, so
        // loading stops at the first failure.
        UnityEngine.Events.UnityAction fail = () => failed = true;
        var tables = TableManager.Instance;
        // appsettings must load first, since every other table's path and version are read from
        // its first Public row.
        yield return tables.LoadPathData(tablesUrl, TableManager.GetTableFileName(TableManager.TableName.appsettings), TableManager.TableName.appsettings, fail);
        foreach (TableManager.TableName name in Enum.GetValues(typeof(TableManager.TableName)))
        {
            if (failed)
                break;
            if (name != TableManager.TableName.appsettings)
                yield return tables._LoadData(tables.appsettingsTable.Public[0].TablePath, tables.appsettingsTable.Public[0].TableVer, TableManager.GetTableFileName(name), name, fail);
        }
        fadingScreen.LoadingPanel.SetActive(false);

        if (failed)
        {
            hintSimpleView.gameObject.SetActive(true);
            hintSimpleView.Initial("網路連線異常，請確認網路狀況。\r\nNetwork disconnect");
            yield break;
        }

        if (string.IsNullOrEmpty(LocalDataRecord.RefreshLocalSystemSetting().languageSetting))
        {
            bool confirmed = false;
            defaultLanguageSelectController.gameObject.SetActive(true);
            defaultLanguageSelectController.Initial(() => confirmed = true);
            // The controller's confirm callback sets the flag; WaitUntil checks it each frame.
            yield return new WaitUntil(() => confirmed);
        }

        var verify = WebApiManager.Instance.VerifyToken();
        yield return verify;
        if (verify.GetResult())
        {
            TutorialInfo tutorial = LocalDataRecord.RefreshTutorialDoneInfo();
            // A missing tutorial record counts as not done, so a verified user without one goes to
            // the tutorial.
            LoadScenesManager.Instance.LoadScene(tutorial != null && tutorial.tutorialIsDone ? "MainScene" : "TutorialScene");
        }
        else
            LoadScenesManager.Instance.LoadScene("LoginScene");
    }
}
