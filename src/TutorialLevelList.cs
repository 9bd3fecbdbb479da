/*
 * Asset holding the list of tutorial level records.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialLevelList:ScriptableObject
{
    public List<TutorialLevel> _dataList = new List<TutorialLevel>();
}
