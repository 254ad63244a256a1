// Stand-in for LeanTween's LeanTest, written for this project: the three members LeanTester.cs uses.
using UnityEngine;

public static class LeanTest
{
    public static bool testsFinished;

    // Bold rich text, as LeanTest formats its report lines.
    public static string formatB(string str)
    {
        return "<b>" + str + "</b>";
    }

    public static void overview()
    {
        Debug.Log(formatB("Final Report:") + " tests finished: " + testsFinished);
    }
}
