/*
 * Describes one labyrinth room, with its name, the name of its encounter table and its clickable
 * options, and builds or removes that room's scene at runtime. LoadRoom loads a background prefab
 * from Resources, places it under the manager's transform, and turns on one child piece per
 * option. On a normal load it wires each piece to a LabyrinthUISelect, and on a background load it
 * disables the piece's collider. The manager field must be assigned before LoadRoom runs, and
 * UnloadRoom destroys the container that LoadRoom created.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;




[System.Serializable]
public class LabyrinthRoom
{
    public string name;
    public string encounter_table;
    public string roomMessage;
    public string effect;
    public string effectRoot;
    public string backgroundName;
    
    public LabyrinthOption[] labyrinthOptions;

    [System.Serializable]
    public class LabyrinthOption
    {
        public string basePiece;
        public LabyrinthDestinationCollection[] destinations;

        public LabyrinthOption()
        {
            basePiece = string.Empty;
            destinations = new LabyrinthDestinationCollection[0];
        }

        /// <summary>
        /// True when at least one destination passes its StatCheck. ReturnDestination, VisiblePiece
        /// and DesiredBG walk the destinations in the same array order and stop at the first that
        /// passes, so all of them act on the same entry.
        /// </summary>
        public bool CheckDestinations()
        {
            foreach (LabyrinthDestinationCollection d in destinations)
            {
                if (d.destination.StatCheck())
                    return true;
            }

            return false;
        }

        public EventDestination ReturnDestination()
        {
            foreach (LabyrinthDestinationCollection d in destinations)
            {
                if (d.destination.StatCheck())
                    return d.destination;
            }

            return null;
        }

        /// <summary>
        /// Returns the first passing destination's own piece name, or basePiece when that piece is
        /// null or empty or when no destination passes.
        /// </summary>
        public string VisiblePiece()
        {
            foreach (LabyrinthDestinationCollection d in destinations)
            {
                if (d.destination.StatCheck())
                {
                    if (d.piece != null && d.piece != string.Empty)
                        return d.piece;

                    return basePiece;
                }
            }

            return basePiece;
        }
        /// <summary>
        /// Returns an empty string when no destination passes or the first passing one has a null
        /// desiredBG.
        /// </summary>
        public string DesiredBG()
        {
            foreach (LabyrinthDestinationCollection d in destinations)
            {
                if (d.destination.StatCheck())
                {
                    if (d.desiredBG != null)
                        return d.desiredBG;

                    return string.Empty;
                }
            }

            return string.Empty;
        }

        [System.Serializable]
        public struct LabyrinthDestinationCollection
        {
            public EventDestination destination;
            public string piece;
            public string desiredBG;
        }

    }




    public LabyrinthManager manager;


    //FMOD INTEGRATION
    [Header("FMOD Integration")]
    public float f_param;


    GameObject container;

    public bool useBGPath = true;

    public bool canClick = true;

    public LabyrinthRoom()
    {
        name = string.Empty;
        encounter_table = string.Empty;
        labyrinthOptions = new LabyrinthOption[0];
        useBGPath = true;
    }

    public LabyrinthRoom(string newName, string encounterTable)
    {
        name = newName;
        encounter_table = encounterTable;
        labyrinthOptions = new LabyrinthOption[0];
        useBGPath = true;
    }
    public LabyrinthRoom(string newName, string encounterTable, string backgroundName, bool useBGPath = true)
    {
        name = newName;
        encounter_table = encounterTable;
        this.backgroundName = backgroundName;
        this.useBGPath = useBGPath;
        labyrinthOptions = new LabyrinthOption[0];
    }

    public LabyrinthRoom(string newName, string encounterTable, string backgroundName, bool useBGPath, LabyrinthOption[] options)
    {
        name = newName;
        encounter_table = encounterTable;
        this.backgroundName = backgroundName;
        this.useBGPath = useBGPath;
        labyrinthOptions = options;
    }

    //load background and options into the context, this will need the manager to be set
    public IEnumerator LoadRoom(float loadRate, bool isBG = false)
    {
        if (isBG)
        {
            FXManager.Instance.StartEffect("CloseTray", string.Empty);
        }

        //Fill out with background texture name
        UnityEngine.Object backgroundObject = null;
        //Check if we have full path name
        if (useBGPath)
        {
            backgroundObject = Resources.Load(manager.bgpath + backgroundName);
            //if we don't find anything, use the base background path
            if (backgroundObject == null)
            {
                backgroundObject = Resources.Load(backgroundName);
            }
        }
        else
        {
            backgroundObject = Resources.Load(backgroundName);
            if (backgroundObject == null)
            {
                backgroundObject = Resources.Load(manager.bgpath + backgroundName);
            }
        }
        if (backgroundObject != null)
        {
            container = GameObject.Instantiate((GameObject)backgroundObject);
        }
        container.transform.parent = manager.transform;
        // Initialize runs before the options are processed.
        container.GetComponent<LabyrinthBackground>().Initialize();



        canClick = false;
        foreach (LabyrinthOption option in labyrinthOptions)
        {
            // VisiblePiece must name a child path under the background prefab, because the result
            // of Find is used without a check.
            GameObject child = container.transform.Find(option.VisiblePiece()).gameObject;
            child.SetActive(true);

            // A child named "pathcollider" is preferred as the clickable target; otherwise the
            // piece itself is used.
            GameObject final_choose = child.transform.Find("pathcollider") == null ? child : child.transform.Find("pathcollider").gameObject;


            //apply our prefabs
            if (!isBG)
            {
                LabyrinthUISelect ls = final_choose.GetComponent<LabyrinthUISelect>();
                ls.room = this;
                ls.option = option;
                ls.Initialize();
            }
            else if (final_choose != child)
            {
                final_choose.SetActive(false);
            }
            else
            {
                final_choose.GetComponent<Collider2D>().enabled = false;
            }
        }
        
        // Clicks stay blocked for 1 / loadRate seconds, so a loadRate of 1 gives one second and 2
        // gives half a second.
        yield return new WaitForSeconds(1 / loadRate);
        //Once done, allow ui to be clickable again
        canClick = true;

    }

    //Clean up background and destination
    public IEnumerator UnloadRoom(float loadRate)
    {
        // With no container loaded, nothing is blocked or destroyed. Otherwise the same 1 /
        // loadRate delay runs before the background is removed.
        if (container != null)
        {
            canClick = false;
            yield return new WaitForSeconds(1 / loadRate);
            GameObject.Destroy(container.gameObject);
            canClick = true;
        }
    }





}
