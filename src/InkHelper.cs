/*
 * Reads every line of the file at path into memory and loops over the lines, with the lowercase
 * alphabet split into chars.
 */
using System.IO;
using UnityEngine;

public class InkHelper : MonoBehaviour
{
    public string path;
    public const string alpha = "abcdefghijklmnopqrstuvwxyz";
    void AddIDTags()
    {
        char[] alphaChars = alpha.ToCharArray();
        string[] lines = File.ReadAllLines(path);
        for (int i = 0; i < lines.Length; i++)
        {

        }
    }
}
