using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the open scenes by id. Index 0 is the main menu slot, so table scenes start at index 1,
/// and loops here begin at 1.
/// </summary>
[System.Serializable]
public class GameScenesClass
{
    public List<SceneHolder> scenes = new List<SceneHolder>();
    /// <summary>
    /// Has an entry only for scenes whose object carries a GamePlayManager. Add, Remove and
    /// UpdateRoomData keep it in step with scenes.
    /// </summary>
    public Dictionary<string, GamePlayManager> activeTables = new Dictionary<string, GamePlayManager>();  
    
    public List<GamePlayManager> games = new List<GamePlayManager>();

    /// <summary>
    /// Method for the get the count of the game scenes.
    /// Rerutn - int type.
    /// </summary>
    public int Count
    {
        get
        {
            return scenes.Count;
        }
    }

    /// <summary>
    /// Method for to check the game and scense is contain or not.
    /// </summary>
    /// <param name="id">id is string type parameter.return-boolean type.</param>
    /// <returns></returns>
    public bool Contains(string id)
    {
        return scenes.Any(o => o.id == id);
    }

    /// <summary>
    /// Mehtod for the get the game object from the game id.
    /// </summary>
    /// <param name="id">id is string type parameter.Return is GameObject type.</param>
    /// <returns></returns>
    public GameObject GetObjectFromId(string id)
    {
        var scene = GetSceneFromId(id);
        if (scene != null)
        {
            return scene.sceneObject;
        }
        return null;
    }

    /// <summary>
    /// Method for the get the info about the game scene based on the id.
    /// </summary>
    /// <param name="id">id is string type parameter. Return is SceneHolder type</param>
    /// <returns></returns>
    public SceneHolder GetSceneFromId(string id)
    {
        return scenes.Where(o => o.id == id).FirstOrDefault();
    }

    /// <summary>
    /// Method for the add the scene info based on the gameobject and game id.
    /// </summary>
    /// <param name="id">id is string type.</param>
    /// <param name="obj">GameObject type.</param>
    public void Add(string id, GameObject obj)
    {
        // Ids are unique. Adding an id that already exists replaces that entry's object instead of
        // adding a second entry.
        if (!scenes.Any(o => o.id == id))
        {
            // The SceneHolder constructor writes id into the GamePlayManager's TableID, so the
            // table learns its id here.
            scenes.Add(new SceneHolder(id, obj));            

            if (obj.TryGetComponent(out GamePlayManager gamePlayManager))
            {
                activeTables.Add(id, gamePlayManager);                
            }
        }
        else
        {
            var scene = scenes.Where(o => o.id == id).FirstOrDefault();

            // UpdateGameObject destroys the object it held before storing obj, so the holder owns
            // each object it is given.
            scene?.UpdateGameObject(obj);

            if (obj.TryGetComponent(out GamePlayManager gamePlayManager))
            {
                // Uses the indexer rather than Add because the id may already be present.
                activeTables[id] = gamePlayManager;
            }
            else
            {
                activeTables.Remove(id);
            }
        }
    }

    /// <summary>
    /// Method for the get he remove the scene based on the game id.
    /// </summary>
    /// <param name="id">id is string type.</param>
    public void Remove(string id)
    {
        var scene = scenes.Where(o => o.id == id).FirstOrDefault();

        if (scene != null)
        {
            scenes.Remove(scene);

            // The key can be missing when the scene's object had no GamePlayManager.
            if (activeTables.ContainsKey(id))
                activeTables.Remove(id);
        }         
    }

    /// <summary>
    /// Mehtod for to minimize all the screen - if active in screen is true
    /// Mean loby scrreen will come to the foreground.
    /// </summary>
    /// <param name="isShowMainMenu">isShowMain menu is boolean type.</param>
    public void MinimizeAll(bool isShowMainMenu = false)
    {
        foreach (SceneHolder scene in scenes)
        {
            if (scene.sceneObject != null)
            {
                // Tables minimize themselves. Any other scene, such as the main menu, only has its
                // Canvas switched on or off.
                if (scene.sceneObject.GetComponent<GamePlayManager>() != null)
                {
                    scene.sceneObject.GetComponent<GamePlayManager>().Minimize();
                }
                else
                {
                    ToggleCanvasFormenu(scene.sceneObject, isShowMainMenu);
                    // When the main menu is shown, the camera goes back to the origin and the menu
                    // resyncs its list of tables.
                    if (isShowMainMenu)
                    {
                        GlobalGameManager.instance?.SetCameraPostion(Vector3.zero);
                        MainMenuController.instance?.SyncActiveTables();                        
                    }
                }
            }
        }
    }

    /// <summary>
    /// Method for the minimize the screen.
    /// </summary>
    /// <param name="sceneHolder">sceneHolder is SceneHolder type.</param>
    public void MinimizeScreen(SceneHolder sceneHolder)
    {
        if (sceneHolder == null)
            return;

        // sceneObject is used without a null check, so the holder must still have a live object.
        if (sceneHolder.sceneObject.GetComponent<GamePlayManager>() != null)
        {
            sceneHolder.sceneObject.GetComponent<GamePlayManager>().Minimize();
        }
        else
        {
            // A scene without a table is hidden by scaling it to zero and disabling its Canvas.
            sceneHolder.sceneObject.transform.localScale = Vector3.zero;
            ToggleCanvasFormenu(sceneHolder.sceneObject, false);
        }
    }

    /// <summary>
    /// Method for to update the game data. which means need update the table data.
    /// </summary>
    /// <param name="id">id is string type parameter.</param>
    /// <param name="roomData">roomData is RoomData type.</param>
    /// <param name="serializableData">serializedableData is GamePlayManager.SerializedData type.</param>
    public void UpdateRoomData(string id, RoomData roomData, GamePlayManager.SerializableData serializableData)
    {
        // An unknown id, or an object without a GamePlayManager, leaves everything unchanged.
        var scene = scenes.Where(o => o.id == id).FirstOrDefault();

        if (scene != null)
        {
            if (scene.sceneObject.TryGetComponent(out GamePlayManager gamePlayManager))
            {
                gamePlayManager.RoomData = roomData;
                gamePlayManager.SerializableTableData = serializableData;
                activeTables[id] = gamePlayManager;
            }
        }
    }

    /// <summary>
    /// Method for the game scene.
    /// </summary>
    /// <param name="tableID">tableID is string type.</param>
    /// <returns></returns>
    public GameObject GetGameScene(string tableID)
    {
        foreach (SceneHolder scene in scenes)
        {
            if (scene.sceneObject != null && scene.id == tableID)
            {
                return scene.sceneObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Method for the destry the game screen.
    /// </summary>
    /// <param name="tableID">tableID is string type parameter.</param>
    public void DestroyGameScene(string tableID)
    {
        Debug.Log("Destroying with table id:" + tableID);

        // Loops over a copy because Remove edits scenes during the loop.
        foreach (SceneHolder scene in scenes.ToList())
        {
            if (scene.sceneObject != null && scene.id == tableID)
            {
                // The object goes one second later, but the entry is dropped at once, so lookups
                // by id return null straight away.
                WaitAndDestroyOldScreen(scene.sceneObject);

                Remove(scene.id);
            }
        }
    }


    /// <summary>
    /// Method for the is table is active in mini mode.
    /// Return is boolean true if minimize is true else it retun false.
    /// </summary>
    /// <param name="mTableID">mTableId is string type parameter.</param>
    /// <returns></returns>
    public bool IsTableMinimized(string mTableID)
    {
        // Skips the main menu slot. When no table matches, this returns true, so an unknown id
        // counts as minimized.
        for (int i = 1; i < scenes.Count; i++)
        {
            if (scenes[i].sceneObject != null && scenes[i].sceneObject.TryGetComponent(out GamePlayManager gamePlayManager) && gamePlayManager.TableID == mTableID)
            {
                return gamePlayManager.IsMinimized;
            }
        }
        return true;
    }

    /// <summary>
    /// Method for the destroy the screen after 1 second.
    /// </summary>
    /// <param name="gm">gm is GameObject type parameter.</param>
    private void WaitAndDestroyOldScreen(GameObject gm)
    {
        if (gm != null)
        {
            Object.Destroy(gm, 1f);
        }
        else
        {
            Debug.LogError("Null reference exception found gm is null in GlobalGameManager.WaitAndDestroyOldScreen ");
        }
    }

    /// <summary>
    /// Method for the get the maximized game object.
    /// </summary>
    /// <returns></returns>
    public GameObject GetMaximizedTableSceneObject()
    {
        // With no entries, or only the main menu, there is no table to return. Otherwise the first
        // maximized table from index 1 wins.
        if (scenes.Count <= 1)
            return null;

        for (int i = 1; i < scenes.Count; i++)
        {
            if (scenes[i].sceneObject != null && scenes[i].sceneObject.TryGetComponent(out GamePlayManager gamePlayManager) && gamePlayManager.IsMinimized == false)
            {
                return scenes[i].sceneObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Method for the set the canvas is true or not based on the boolean parameter.
    /// </summary>
    /// <param name="gm">GameObject type parameter.</param>
    /// <param name="isEnabled">isEnabled is boolean type parameter.</param>
    private void ToggleCanvasFormenu(GameObject gm, bool isEnabled)
    {
        // The object needs a direct child named "Canvas" with a Canvas component, or this throws.
        gm.transform.Find("Canvas").GetComponent<Canvas>().enabled = isEnabled;
    }

    /// <summary>
    /// Method to get the active tables list
    /// </summary>
    /// <returns></returns>
    public List<string> GetActiveTablesList()
    {
        // This local list hides the field of the same name. Repeated TableIDs are added once.
        List<string> activeTables = new List<string>();

        foreach (SceneHolder scene in scenes.ToList())
        {
            if (scene.sceneObject.TryGetComponent(out GamePlayManager gamePlayManager) && !activeTables.Contains(gamePlayManager.TableID))
            {
                activeTables.Add(gamePlayManager.TableID);
            }
        }

        return activeTables;
    }

    /// <summary>
    /// This method is used to check whether new table can be added
    /// </summary>
    /// <returns></returns>
    public bool CanAddMoreTable()
    {
        // With the main menu at index 0, this leaves room for three tables, matching the 1 to 3
        // range in GetUnusedSceneIndex.
        return Count < 4;
    }

    /// <summary>
    /// Method to get the game list.
    /// </summary>
    /// <returns></returns>
    public List<GamePlayManager> GetRunningTablesList()
    {
        List<GamePlayManager> activeTables = new List<GamePlayManager>();        

        foreach (SceneHolder scene in scenes.ToList())
        {
            // Only entries whose id is non-empty and passes IsNumericString count as running
            // tables. For example, "MainMenu" is skipped.
            if (string.IsNullOrEmpty(scene.id))
                continue;

            if (scene.id.IsNumericString() == false)
                continue;

            if (scene.sceneObject.TryGetComponent(out GamePlayManager gamePlayManager))
            {
                activeTables.Add(gamePlayManager);
            }
        }

        return activeTables;
    }

    /// <summary>
    /// This method is used to get the unused scene index
    /// </summary>
    /// <returns></returns>
    public int GetUnusedSceneIndex()
    {
        //indices start from 1 as 0 index is in reserved postion for main menu.

        if (scenes.Count == 0)
        {
            return 1;
        }

        // With only the main menu present, slot 1 is free.
        if (scenes.Count == 1 && scenes[0].id.Contains("MainMenu"))//This check is for only main menu game object is active
        {
            return 1;
        }

        //runs from 1 to 3
        for (int i = 1; i < 4; i++)
        {
            bool isIndexUsed = false;

            //runs from 1 to count-1
            for (int j = 1; j < scenes.Count; j++)
            {
                // Every entry from index 1 must have a non-null sceneObject here.
                if (scenes[j].sceneObject.TryGetComponent(out GamePlayManager gamePlayManager))
                {
                    if (gamePlayManager.GetSceneIndex() == i)
                    {
                        isIndexUsed = true;
                        break;
                    }
                }
            }

            //if index is not being used, return that index
            if (!isIndexUsed)
            {
                return i;
            }
        }

        //should not reach here
        return 1;
    }
}

[System.Serializable]
public class SceneHolder
{
    public string id;
    public GameObject sceneObject;

    /// <summary>
    /// obj must not be null, since the constructor reads its components.
    /// </summary>
    public SceneHolder(string id, GameObject obj)
    {
        this.id = id;
        sceneObject = obj;

        if (sceneObject.GetComponent<GamePlayManager>() != null)
            sceneObject.GetComponent<GamePlayManager>().TableID = id;        
    }

    /// <summary>
    /// Method to update the gameobject.
    /// </summary>
    /// <param name="gm">gm is GameObject type parameter.</param>
    public void UpdateGameObject(GameObject gm)
    {
        // Like the constructor, this writes id into the new object's TableID.
        if (sceneObject != null)
        {
            UnityEngine.Object.Destroy(sceneObject);
        }

        sceneObject = gm;

        if (sceneObject.GetComponent<GamePlayManager>() != null)
            sceneObject.GetComponent<GamePlayManager>().TableID = id;
    }

    /// <summary>
    /// Method for update the game id.
    /// </summary>
    /// <param name="id">id is string type.</param>
    public void UpdateGameId(string id)
    {
        this.id = id;
    }

    /// <summary>
    /// Method for the activated the gameObject.
    /// </summary>
    public void ActivateGameSceneObject()
    {
        if (sceneObject != null)
        {
            if (sceneObject.TryGetComponent(out GamePlayManager gamePlayManager))
            {
                gamePlayManager.Maximize();
            }
            else
            {
                Debug.LogError("Activating Gameobject screen failed");
            }
        }
        else
        {
            Debug.LogError("Activating Gameobject screen failed");
        }
    }
}
