using System;
using System.Collections.Generic;

/// <summary>A character of the collection, as the game server lists it; the flags are set by the client.</summary>
[Serializable]
public class CharacterCollection
{
    public string collect_id;
    public bool acquired;
    public bool isNewGain;
    public bool isLocked;
}

[Serializable]
public class TutorialInfo
{
    public bool tutorialIsDone;
}

[Serializable]
public class LocalSystemSetting
{
    /// <summary>0: off, 1: left main screen, 2: right main screen.</summary>
    public int extendedScreenSetting;
    public int BgmVolumeSetting;
    public int SoundEffectVolumeSetting;
    public string languageSetting;
    public bool displayLayerSetting;
    public bool displayMenuEntranceLayerSetting;
}

[Serializable]
public class CacheClearRecord
{
    public bool isCacheClear;
}

/// <summary>The characters an account gained and has not yet placed.</summary>
[Serializable]
public class NewCapooRecord
{
    public string account;
    public List<string> newCapoos;
}
