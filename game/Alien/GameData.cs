using System;
using System.Collections.Generic;

/// <summary>Achievement kinds; each name is the <c>type</c> of its rows in the achievementnames table.</summary>
public enum AchievementType
{
    WalkDistance, Roll, Drag, Swoop, FlyDistance, Collision, Dizzy, Ghost, Capoo_stack, Stack, Feed, Clean_poo, Touch
}

/// <summary>A character gained and waiting to be shown in the receive window.</summary>
public class CharacterPreCollection
{
    public string collectID;
}

/// <summary>The characters of one collection page.</summary>
public class CollectionPageDisplay
{
    public List<CharacterCollection> pageCollections;
}

/// <summary>The client's version, shown in the user manual.</summary>
[Serializable]
public class ClientVersion
{
    public VersionInfo versionInfo = new VersionInfo();

    [Serializable]
    public class VersionInfo
    {
        public string clientVersion;
    }
}

namespace Alien
{
    /// <summary>One row of the country picker.</summary>
    public class MyListItemModel
    {
        public NORNERIO.Table.CountryCode countryCode;
    }
}
