/*
 * Declares BuildPostProcessFunctions, a class with no fields and an empty constructor.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
public class BuildPostProcessFunctions
{
    public BuildPostProcessFunctions()
    {

    }
}
