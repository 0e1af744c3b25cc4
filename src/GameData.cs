/*
 * Keeps one GameData object alive across scene loads and loads the level, item and endless tables
 * from XML resources. Awake lets only the first instance survive: that one is marked
 * DontDestroyOnLoad and becomes Instance, and later copies destroy themselves. The arrays stay
 * null until Start has run. m_gameMode is written by the start menu before it loads a game scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameData : MonoBehaviour
{
    //游戏模式 Endless/Eevel
    public enum GameMode
    {
        EndlessMode,LevelMode
    }

    /// <summary>
    /// Static, so it outlives the scene change that would otherwise create a second GameData in the
    /// next scene.
    /// </summary>
    private static bool isExist = false;
    //DataLevel
    private static GameData _instance;
    public static GameData Instance
    {
        get {
            if (_instance == null)
            {
                _instance = new GameData();
            }
            return _instance;
        }
    }
    private List<XmlReader.LevelData> m_listLD;
    public XmlReader.LevelData[] m_dataLD;

    private List<XmlReader.ItemData> m_listID;
    public XmlReader.ItemData[] m_dataID;

    private List<XmlReader.EndlessData> m_listED;
    public XmlReader.EndlessData[] m_dataED;

    [HideInInspector]
    public GameMode m_gameMode;

    private void Awake()
    {
        if (!isExist)
        {
            DontDestroyOnLoad(gameObject);
            isExist = true;
            _instance = this;
        } else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        m_listLD = new List<XmlReader.LevelData>();
        m_listID = new List<XmlReader.ItemData>();
        m_listED = new List<XmlReader.EndlessData>();
        ReadGameData();
    }

    private void ReadGameData()
    {
        //Leve
        m_listLD = XmlReader.ReadLevelData("DataXML/LevelData");
        // ToArray makes a new array from the list, giving the public array field its contents.
        m_dataLD = m_listLD.ToArray();
        //ItemData
        m_listID = XmlReader.ReadItemData("DataXML/ItemData");
        m_dataID = m_listID.ToArray();
        //Utless
        m_listED = XmlReader.ReadEndlessData("DataXML/EndlessData");
        m_dataED = m_listED.ToArray();

    }

}
