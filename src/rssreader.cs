using System.Xml;
using System.Collections.Generic;

/// <summary>
/// *********** USE THIS CLASS FOR RSS FEED READER ***************
/// </summary>
public class rssreader
{
     XmlReader       rssReader;
     XmlDocument     rssDoc;
     XmlNode         nodeRss;
     XmlNode         nodeChannel;
     XmlNode         nodeItem;

     /// <summary>
     /// Filled once in the constructor, with the channel fields and the items in document order.
     /// </summary>
     public channel rowNews;
    
    /// <summary>
    /// USE - 1. channel struct for channel specific information
    /// attributes include  title link description managingEditor lastBuildDate
    /// USe - 2. items struct for news items specific information
    /// attributes include   title creator author guid link pubDate content(xencoded element)
    /// 
    /// Method: ParseStringFromNode(XmlNode object)
    /// this method will parse the br tag and new line the string
    /// </summary>

    public struct channel {        
        public string title;
        public string link;
        public string description;
        public string managingEditor;
        public string webMaster;
        public string lastBuildDate;
        public List<items> item;     
    } 

    public struct items { 
        public string title;
        public string creator;
        public string author;
        public string guid;
        public string link;
        public string pubDate;
        public string content;
    }

    /*Constructor*/
    public rssreader(string feedURL)
    {
        // The list is created before parsing, so it is never null, even for a channel without
        // items.
        rowNews = new channel();
        rowNews.item = new List<items>();

        //reader object
        XmlReaderSettings readerSettings = new XmlReaderSettings();
        // Both the reader and the document skip DTDs and resolve no external entities.
        readerSettings.DtdProcessing = DtdProcessing.Ignore;
        readerSettings.XmlResolver = null;
        // The feed is loaded synchronously, so the constructor blocks until the whole document
        // arrives and throws on network or XML errors.
        rssReader = XmlReader.Create(feedURL, readerSettings);
        rssDoc = new XmlDocument();
        rssDoc.XmlResolver = null;
        rssDoc.Load(rssReader);

        //Root node RSS
        for (int rssNOd = 0; rssNOd < rssDoc.ChildNodes.Count; rssNOd++)
        {
            // If several top-level nodes are named rss, the last one is used.
            if (rssDoc.ChildNodes[rssNOd].Name == "rss")
            {
                nodeRss = rssDoc.ChildNodes[rssNOd];
            }
        }

        //CHANNEL NODE U N D E R NEATH THE  RSS ROOT NODE
        for (int chNode = 0; chNode < nodeRss.ChildNodes.Count; chNode++)
        {
            if (nodeRss.ChildNodes[chNode].Name == "channel")
            {
                nodeChannel = nodeRss.ChildNodes[chNode];
            }
        }

        // Each of these elements must exist. The indexer returns null for a missing one, and
        // reading its text then throws.
        rowNews.title = nodeChannel["title"].InnerText;
        rowNews.link = nodeChannel["link"].InnerText;
        rowNews.description = nodeChannel["description"].InnerText;
        rowNews.lastBuildDate = nodeChannel["lastBuildDate"].InnerText;

        //ITEMS
        for (int nodeitm = 0; nodeitm < nodeChannel.ChildNodes.Count; nodeitm++)
        {
            if (nodeChannel.ChildNodes[nodeitm].Name == "item")
            {
                nodeItem = nodeChannel.ChildNodes[nodeitm];                

                items ItemRW;
                ItemRW = new items();
                ItemRW.title = nodeItem["title"].InnerText;
                ItemRW.link = nodeItem["link"].InnerText;
                // Prefixed names are matched by qualified name, so the feed must use exactly the
                // dc and content prefixes.
                ItemRW.creator = nodeItem["dc:creator"].InnerText;
                ItemRW.author = nodeItem["author"].InnerText;
                ItemRW.guid = nodeItem["guid"].InnerText;
                ItemRW.pubDate = nodeItem["pubDate"].InnerText;
                ItemRW.content = nodeItem["content:encoded"].InnerText;
                
                rowNews.item.Add(ItemRW);

                   }
               
            }
}

    /// <summary>
    /// Joins direct text children and turns each br element into a newline. Other elements and
    /// their text are dropped, e.g. "a&lt;br/&gt;b&lt;i&gt;c&lt;/i&gt;" gives "a\nb".
    /// </summary>
    private string ParseStringFromNode(XmlNode contentNode)
    {        
        string resultContent = string.Empty;
        foreach (XmlNode node in contentNode.ChildNodes)
        {
            if (node.NodeType == XmlNodeType.Element)
            {
                if (node.Name == "br")
                {
                    resultContent += "\n";
                }
            }
            else if (node.NodeType == XmlNodeType.Text)
            {
                resultContent += node.Value;
            }
        }
        return resultContent;
    }
}
