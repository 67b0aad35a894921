/*
 * Attribute that marks a method as a named command with a description and host-only flag, and
 * carries the target script, method and parameter list needed to invoke it through reflection.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

[AttributeUsage(System.AttributeTargets.Method)]
public class Command : Attribute
{
    public string InputName;
    public string description;
    public bool hostOnly;


    // Runtime Purpose
    public MonoBehaviour script;
    public MethodInfo method;
    public List<ParameterInfo> Params = new List<ParameterInfo>();

    /// <summary>
    /// Parameters without defaults, the fewest arguments a call needs; e.g. (int a, int b = 1)
    /// gives 1.
    /// </summary>
    public int compulsoryParamCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < Params.Count; i++)
            {
                if (!Params[i].IsOptional)
                {
                    count++;
                }
            }
            return count;
        }
    }

    public Command(string n, string desc, bool hOnly = false)
    {
        InputName = n;
        description = desc;
        hostOnly = hOnly;

    }

    public Command()
    {
        InputName = "";


    }
}
