/*
 * Holds the expanded and reduced anchor lists as strings.
 */
using System.Collections.Generic;

namespace smartALF.CustomUserControl.SettingsPages;

public struct AnchorFrequencySettingStruct
{
    public List<string> anchors_expanded;
    public List<string> anchors_reduced;

    /// <summary>
    /// The flag is unused. Calling this makes both lists non-null, unlike default.
    /// </summary>
    public AnchorFrequencySettingStruct(bool initialize)
    {
        anchors_expanded = new List<string>();
        anchors_reduced = new List<string>();
    }
}
