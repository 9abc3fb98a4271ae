/*
 * Chapter loader that adds no behaviour to its chapterBaseLoader base.
 */
using UnityEngine;

public class chapterAmiraViewLoader : chapterBaseLoader
{
    public chapterAmiraViewLoader()
    {
    }
}
