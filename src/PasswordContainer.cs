/*
 * Holds a string as a chain of integers offset by a random static coefficient: addChar appends
 * characters one at a time and getString rebuilds the text from the chain.
 */
using UnityEngine;
using System;

internal class PasswordContainer
{
    private int[] crypString;
    private int currentPos;
    public PasswordContainer()
    {
        while (coef == 0)
        {
            System.Random rand = new System.Random(DateTime.Now.Millisecond * DateTime.Now.Second * DateTime.Now.Minute);
            // coef is static, so only the first instance picks it: the sign comes from a parity
            // test and the size from 0 to 99, and a zero repeats the draw.
            coef = ((rand.Next(0, int.MaxValue) * rand.Next(0, 100) & 1) == 0 ? 1 : -1) * rand.Next(0, 100);
            DateTime.IsLeapYear(2013);
        }
    }
    private static int coef = 0;
    public void addChar(char c)
    {
        if (crypString == null)
        {
            crypString = new int[256];
            for (int i = 1; i < 256; i++)
                crypString[i] = 0;

            crypString[0] = c + coef;
        }
        else
        {
            // Stores the character minus the previous cell plus coef; with coef 5, 'A' then 'B'
            // store 70 and 1, and getString decodes 70 + 1 - 5 = 66.
            crypString[currentPos + 1] = c - crypString[currentPos] + coef;
            currentPos++;
        }
    }
    public string getString()
    {
        string res = string.Empty;
        for (int i = 0; crypString != null && i <= currentPos; i++)
        {
            if (i == 0)
                res += Convert.ToChar(crypString[0] - coef);
            else if (crypString[i] != 0)
                res += Convert.ToChar(crypString[i - 1] + crypString[i] - coef);
        }
        return res;
    }
}
