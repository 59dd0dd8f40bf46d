/*
 * Text-only news row; being its own type lets the row pool match it.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsfeedItemText : NewsfeedItem {
}
