/*
 * Data asset holding an icon, a title and sections with heading, text, link text and URL.
 */
using UnityEngine;
using System;

public class Readme : ScriptableObject
{
    public Texture2D icon;
    public string title;
    public Section[] sections;
    public bool loadedLayout;

    [Serializable]
    public class Section
    {
        public string heading, text, linkText, url;
    }
}
