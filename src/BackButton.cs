/*
 * Keeps a stack of back handlers that Escape triggers; Add, Remove and Clear need the list that
 * Start creates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BackButton : MonoBehaviour
{
    private List<Func<bool>> backAction;

    void Start()
    {
        backAction = new List<Func<bool>>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && backAction.Count > 0)
        {
            // Runs newest first: with handlers A, B, C where B returns true, C then B run and A is
            // skipped.
            for (int i = backAction.Count - 1; i >= 0; i--)
            {
                if (backAction[i]())
                    break;
            }
        }
    }

    public void Add(Func<bool> func)
    {
        backAction.Add(func);
    }

    public bool Remove(Func<bool> func)
    {
        backAction.Remove(func);
        return true;
    }

    public void Clear()
    {
        backAction.Clear();
    }
}
