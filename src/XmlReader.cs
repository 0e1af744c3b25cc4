/*
 * Loads XML text assets from Resources and turns them into lists of plain structs with Mono.Xml's
 * SecurityParser. Each reader parses the text into a SecurityElement tree and walks the root's
 * direct children. It keeps only "table" elements and fills one struct per element by running
 * int.Parse on fixed attribute names. Rows keep file order, and nothing is validated beyond
 * parsing, so any missing or non-numeric attribute throws and stops the whole read.
 */
using UnityEngine;
using Mono.Xml;
using System.Security;
using System.Collections.Generic;
public class XmlReader : MonoBehaviour {

    //关卡表结构信息
    public struct LevelData
    {
        public int level;
        public int targetCount;
        public int itemColorId;
        public int clearColorID;
        public int cylinderColorID;
        public int sum;
        public int[] weights;
    }

    //物品表结构信息
    public struct ItemData
    {
        /// <summary>
        /// index is filled from the "level" attribute; items holds item1..item20 at indices 0..19.
        /// </summary>
        public int index;
        public int[] items;
    }

    //无尽模式数据表
    public struct EndlessData
    {
        public int id;
        /// <summary>
        /// Nine entries, one for each score attribute, in the order read below.
        /// </summary>
        public int[] weights;
    }

//从本地读取XML结构（Resources文件夹）
public static List<ItemData> ReadItemData(string path)
{
        List<ItemData> items = new List<ItemData>();
        // The path is relative to a Resources folder, without its extension. For a TextAsset,
        // ToString returns its text. If no asset is found, Load returns null and this line throws.
        string xmlStr = Resources.Load(path).ToString();
        SecurityParser parser = new SecurityParser();
        parser.LoadXml(xmlStr);
        SecurityElement root = parser.ToXml();
        // Only the root's direct children are visited, so nested elements are not read. Children
        // with other tags are skipped, and duplicate level numbers are both added.
        foreach (SecurityElement table in root.Children)
        {
                if (table.Tag.Equals("table"))//数据表
                {
                        ItemData itemData;
                        // Attribute returns null for a missing name, and int.Parse(null) throws,
                        // so every table row needs all 21 attributes.
                        itemData.index = int.Parse(table.Attribute("level"));//关卡号
                        // Fixed length of 20: item1 maps to items[0] and item20 to items[19].
                        itemData.items = new int[20];
                        itemData.items[0] = int.Parse(table.Attribute("item1"));
                        itemData.items[1] = int.Parse(table.Attribute("item2"));
                        itemData.items[2] = int.Parse(table.Attribute("item3"));
                        itemData.items[3] = int.Parse(table.Attribute("item4"));
                        itemData.items[4] = int.Parse(table.Attribute("item5"));
                        itemData.items[5] = int.Parse(table.Attribute("item6"));
                        itemData.items[6] = int.Parse(table.Attribute("item7"));
                        itemData.items[7] = int.Parse(table.Attribute("item8"));
                        itemData.items[8] = int.Parse(table.Attribute("item9"));
                        itemData.items[9] = int.Parse(table.Attribute("item10"));
                        itemData.items[10] = int.Parse(table.Attribute("item11"));
                        itemData.items[11] = int.Parse(table.Attribute("item12"));
                        itemData.items[12] = int.Parse(table.Attribute("item13"));
                        itemData.items[13] = int.Parse(table.Attribute("item14"));
                        itemData.items[14] = int.Parse(table.Attribute("item15"));
                        itemData.items[15] = int.Parse(table.Attribute("item16"));
                        itemData.items[16] = int.Parse(table.Attribute("item17"));
                        itemData.items[17] = int.Parse(table.Attribute("item18"));
                        itemData.items[18] = int.Parse(table.Attribute("item19"));
                        itemData.items[19] = int.Parse(table.Attribute("item20"));

                        items.Add(itemData);
                    
                }
        }
        // Logged once after the loop; it does not show the row count.
        Debug.Log("ReadItemData正在读取数据表、、、");
        return items;
    }

    //XML数据读取函数
    public static List<LevelData> ReadLevelData(string path)
    {
        List<LevelData> levelData = new List<LevelData>();
        string xmlStr = Resources.Load(path).ToString();
        SecurityParser parser = new SecurityParser();
        parser.LoadXml(xmlStr);
        SecurityElement root = parser.ToXml();
        foreach (SecurityElement table in root.Children)
        {
                if (table.Tag.Equals("table"))//数据表
                {

                    LevelData level;
                    level.level = int.Parse(table.Attribute("level"));     //关卡号
                    level.targetCount = int.Parse(table.Attribute("targetCount"));
                    level.itemColorId = int.Parse(table.Attribute("itemColorId"));
                    level.clearColorID = int.Parse(table.Attribute("clearColorID"));
                    level.cylinderColorID = int.Parse(table.Attribute("cylinderColorID"));
                    // sum is stored as given and not checked against the weights.
                    level.sum = int.Parse(table.Attribute("sum"));
                    // Every row needs 26 attributes: the six scalar fields plus weight1..weight20,
                    // stored at indices 0..19.
                    level.weights = new int[20];

                    level.weights[0] = int.Parse(table.Attribute("weight1"));
                    level.weights[1] = int.Parse(table.Attribute("weight2"));
                    level.weights[2] = int.Parse(table.Attribute("weight3"));
                    level.weights[3] = int.Parse(table.Attribute("weight4"));
                    level.weights[4] = int.Parse(table.Attribute("weight5"));
                    level.weights[5] = int.Parse(table.Attribute("weight6"));
                    level.weights[6] = int.Parse(table.Attribute("weight7"));
                    level.weights[7] = int.Parse(table.Attribute("weight8"));
                    level.weights[8] = int.Parse(table.Attribute("weight9"));
                    level.weights[9] = int.Parse(table.Attribute("weight10"));
                    level.weights[10] = int.Parse(table.Attribute("weight11"));
                    level.weights[11] = int.Parse(table.Attribute("weight12"));
                    level.weights[12] = int.Parse(table.Attribute("weight13"));
                    level.weights[13] = int.Parse(table.Attribute("weight14"));
                    level.weights[14] = int.Parse(table.Attribute("weight15"));
                    level.weights[15] = int.Parse(table.Attribute("weight16"));
                    level.weights[16] = int.Parse(table.Attribute("weight17"));
                    level.weights[17] = int.Parse(table.Attribute("weight18"));
                    level.weights[18] = int.Parse(table.Attribute("weight19"));
                    level.weights[19] = int.Parse(table.Attribute("weight20"));

                    levelData.Add(level);
                }
        }
        Debug.Log("ReadLevelData正在读取数据表、、、");
        return levelData;
    }

    public static List<EndlessData> ReadEndlessData(string path)
    {
        List<EndlessData> endlessData = new List<EndlessData>();
        string xmlStr = Resources.Load(path).ToString();
        SecurityParser parser = new SecurityParser();
        parser.LoadXml(xmlStr);
        SecurityElement root = parser.ToXml();
        foreach (SecurityElement table in root.Children)
        {
                if (table.Tag.Equals("table"))//数据表
                {

                    EndlessData endData;
                    // Every row needs id plus the nine score attributes, ten in all.
                    endData.id = int.Parse(table.Attribute("id"));
                    endData.weights = new int[9];
                    // Each score attribute maps to the next slot in order. For example, score50
                    // goes to weights[0], score800 to weights[6] and score3000 to weights[8].
                    endData.weights[0] = int.Parse(table.Attribute("score50"));
                    endData.weights[1] = int.Parse(table.Attribute("score120"));
                    endData.weights[2] = int.Parse(table.Attribute("score180"));
                    endData.weights[3] = int.Parse(table.Attribute("score250"));
                    endData.weights[4] = int.Parse(table.Attribute("score300"));
                    endData.weights[5] = int.Parse(table.Attribute("score500"));
                    endData.weights[6] = int.Parse(table.Attribute("score800"));
                    endData.weights[7] = int.Parse(table.Attribute("score1500"));
                    endData.weights[8] = int.Parse(table.Attribute("score3000"));

                    endlessData.Add(endData);
                }
        }
        Debug.Log("ReadEndlessData正在读取数据表、、、");
        return endlessData;
    }
}
