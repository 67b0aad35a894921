/*
 * Keeps a set of alternative objects with only one active, and tracks every enabled instance in a
 * static list so a choice can be applied by numeric ID. SetOptionByID hands the option to the
 * first listed randomizer with that ID; SetOption reports whether the selection changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoxRandomizer : MonoBehaviour
{
    public int ID;
    public GameObject[] Options;
    /// <summary>
    /// -1 means nothing chosen yet, so the first non-negative option differs from it and is
    /// applied.
    /// </summary>
    public int chosenOption = -1;

    #region Static

    public static List<BoxRandomizer> randomizers = new List<BoxRandomizer>();

    void OnEnable()
    {
        if (!randomizers.Contains(this))
        {
            randomizers.Add(this);
        }
    }

    void OnDisable()
    {
        if (randomizers.Contains(this))
        {
            randomizers.Remove(this);
        }
    }

    #endregion  
    public static bool SetOptionByID(int id, int option)
    {
        for (int i = 0; i < randomizers.Count; i++)
        {
            if (randomizers[i].ID == id)
            {
                return randomizers[i].SetOption(option);
            }
        }
        return false;
    }

    public bool SetOption(int option)
    {
        // Too-high values fall back to the first option, e.g. 5 with three options selects 0.
        if (option >= Options.Length)
        {
            option = 0;
        }
        if (option == chosenOption)
        {
            return false;
        }
        if (option < 0) { return false; }
        chosenOption = option;

        // Activates the chosen object and deactivates every other one.
        for (int i = 0; i < Options.Length; i++)
        {
            Options[i].gameObject.SetActive(i == option);
        }

        return true;
    }
}
