/// <summary>What a desktop character is doing; the controller's status rules and the view's animations follow it.</summary>
public enum CapooStatus
{
    idle, walk, run, wild, swoop, roll, drag, fall, slide, stack, pause, pet, appears, recyle, hungry, eat, poo, cleanPoo, dizzy
}

/// <summary>
/// Index of a character sound in SoundManager.sounds. The list also holds the system sounds at the fixed
/// indices the code uses (2, 24 to 26); ClickButton is the click at 3.
/// </summary>
public enum SoundRef
{
    ClickButton = 3, ShowCapoo, HideCapoo, Drag, Fall, Land, Roll, Stack, Push, Touch, Feed, CleanPoo, Comfortable, Combine
}

/// <summary>A part of the action names of the CapooAction table; the view picks one action containing it.</summary>
public enum CapooActionNameKey
{
    hit, dizzy
}
