/*
 * Declares BuildFullGame, a class with no fields and an empty constructor.
 */
using UnityEngine;

using System.Xml.Serialization;
using UnityEngine.SceneManagement;

public class BuildFullGame
{
    
    public BuildFullGame()
    {

    }
}
