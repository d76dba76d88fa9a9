using UnityEngine;

/// Run with "-- run_tests": the in-game self tests.
public static class Tests
{
    public static void testsMain(string[] args)
    {
        Debug.Log("run_tests: no in-game tests yet");
    }
}
