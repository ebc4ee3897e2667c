/*
 * Holds the hint window's three pointer-handled buttons and their three texts, assigned in the
 * inspector.
 */
using AK.UI;
using TMPro;
using UnityEngine;

/// <summary>The achievement hint window's widgets.</summary>
public class AchievementHintView : MonoBehaviour
{
    public UIPointerEventHandler closeButton, copyLinkButton, achievementDirectButton;
    public TextMeshProUGUI messageText, copyLinkText, achievementDirectText;
}
