/*
 * Holds one set of reverb parameters as plain fields that can be copied from or onto a Unity
 * AudioReverbFilter, or read from key/value text. The field initializers and Reset give the same
 * defaults. InitFromText changes only the keys it finds, so calling Reset first yields defaults
 * plus the text's overrides, while calling it on a filled object layers the text over the current
 * values. AudioSet passes instances to the AudioManager along with one-shot sounds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class AudioReverbSettings {
    /// <summary>
    /// The m_ names follow the filter's property names one to one.
    /// </summary>
    public float m_decayHFRatio = 0.5f;
    public float m_decayTime = 1.0f;
    public float m_density = 100.0f;
    public float m_diffusion = 100.0f;
    public float m_dryLevel = 0.0f;
    public float m_hfReference = 5000.0f;
    public float m_lFReference = 250.0f;
    public float m_reflectionsDelay = 0.0f;
    public float m_reflectionsLevel = -10000.0f;
    public float m_reverbDelay = 0.04f;
    public float m_reverbLevel = 0.0f;
    public float m_room = 0.0f;
    public float m_roomHF = 0.0f;
    public float m_roomLF = 0.0f;
    public float m_roomRolloff = 10.0f;

    /// <summary>
    /// Copies all fifteen filter properties into the matching fields.
    /// </summary>
    public void InitFromFilter(AudioReverbFilter filter) {
        m_decayHFRatio = filter.decayHFRatio;
        m_decayTime = filter.decayTime;
        m_density = filter.density;
        m_diffusion = filter.diffusion;
        m_dryLevel = filter.dryLevel;
        m_hfReference = filter.hfReference;
        m_lFReference = filter.lFReference;
        m_reflectionsDelay = filter.reflectionsDelay;
        m_reflectionsLevel = filter.reflectionsLevel;
        m_reverbDelay = filter.reverbDelay;
        m_reverbLevel = filter.reverbLevel;
        m_room = filter.room;
        m_roomHF = filter.roomHF;
        m_roomLF = filter.roomLF;
        m_roomRolloff = filter.roomRolloff;
    }

    /// <summary>
    /// The exact reverse of InitFromFilter, so capturing a filter and writing it back restores all
    /// fifteen properties.
    /// </summary>
    public void WriteToFilter(AudioReverbFilter filter) {
        filter.decayHFRatio = m_decayHFRatio;
        filter.decayTime = m_decayTime;
        filter.density = m_density;
        filter.diffusion = m_diffusion;
        filter.dryLevel = m_dryLevel;
        filter.hfReference = m_hfReference;
        filter.lFReference = m_lFReference;
        filter.reflectionsDelay = m_reflectionsDelay;
        filter.reflectionsLevel = m_reflectionsLevel;
        filter.reverbDelay = m_reverbDelay;
        filter.reverbLevel = m_reverbLevel;
        filter.room = m_room;
        filter.roomHF = m_roomHF;
        filter.roomLF = m_roomLF;
        filter.roomRolloff = m_roomRolloff;
    }

    /// <summary>
    /// Keys are matched exactly against the field names without the m_ prefix, such as decayTime.
    /// Unknown keys are ignored, and missing ones leave the field unchanged.
    /// </summary>
    public void InitFromText(string text) {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        // Only the dictionary this helper fills is used below.
        Utils.ParseKeyValueFile(text, dictionary, null, null);

        string item;
        // Invariant culture makes a value such as 0.5 parse the same on any system locale. A value
        // that is not a number makes float.Parse throw a FormatException, leaving earlier fields
        // updated and later ones untouched.
        if(dictionary.TryGetValue("decayHFRatio", out item)) {
            m_decayHFRatio = float.Parse(item, CultureInfo.InvariantCulture);
        }
        if(dictionary.TryGetValue("decayTime", out item)) {
            m_decayTime = float.Parse(item, CultureInfo.InvariantCulture);
        }
        if(dictionary.TryGetValue("density", out item)) {
            m_density = float.Parse(item, CultureInfo.InvariantCulture);
        }
        if(dictionary.TryGetValue("diffusion", out item)) {
            m_diffusion = float.Parse(item, CultureInfo.InvariantCulture);
        }
        if(dictionary.TryGetValue("dryLevel", out item)) {
            m_dryLevel = float.Parse(item, CultureInfo.InvariantCulture);
        }
        if(dictionary.TryGetValue("hfReference", out item)) {
            m_hfReference = float.Parse(item, CultureInfo.InvariantCulture);
        }
        if(dictionary.TryGetValue("lFReference", out item)) {
            m_lFReference = float.Parse(item, CultureInfo.InvariantCulture);
        }
        if(dictionary.TryGetValue("reflectionsDelay", out item)) {
            m_reflectionsDelay = float.Parse(item, CultureInfo.InvariantCulture);
        }
        if(dictionary.TryGetValue("reflectionsLevel", out item)) {
            m_reflectionsLevel = float.Parse(item, CultureInfo.InvariantCulture);
        }
        if(dictionary.TryGetValue("reverbDelay", out item)) {
            m_reverbDelay = float.Parse(item, CultureInfo.InvariantCulture);
        }
        if(dictionary.TryGetValue("reverbLevel", out item)) {
            m_reverbLevel = float.Parse(item, CultureInfo.InvariantCulture);
        }
        if(dictionary.TryGetValue("room", out item)) {
            m_room = float.Parse(item, CultureInfo.InvariantCulture);
        }
        if(dictionary.TryGetValue("roomHF", out item)) {
            m_roomHF = float.Parse(item, CultureInfo.InvariantCulture);
        }
        if(dictionary.TryGetValue("roomLF", out item)) {
            m_roomLF = float.Parse(item, CultureInfo.InvariantCulture);
        }
        if(dictionary.TryGetValue("roomRolloff", out item)) {
            m_roomRolloff = float.Parse(item, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Restores the same values as the field initializers, for reuse before another InitFromText.
    /// </summary>
    public void Reset() {
        m_decayHFRatio = 0.5f;
        m_decayTime = 1.0f;
        m_density = 100.0f;
        m_diffusion = 100.0f;
        m_dryLevel = 0.0f;
        m_hfReference = 5000.0f;
        m_lFReference = 250.0f;
        m_reflectionsDelay = 0.0f;
        m_reflectionsLevel = -10000.0f;
        m_reverbDelay = 0.04f;
        m_reverbLevel = 0.0f;
        m_room = 0.0f;
        m_roomHF = 0.0f;
        m_roomLF = 0.0f;
        m_roomRolloff = 10.0f;

    }

}
