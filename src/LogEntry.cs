/*
 * Extends the typed log so an entry can also show a data panel with a category icon and a name.
 * Every pooled line is a LogEntryLine. Its Show hides the panel for plain messages. AddDataMessage
 * adds the message through the base Add, then turns the panel on and fills it.
 */
using UnityEngine;
using SearchMapScenes.Data;

public class LogEntry : LogComponent
{
    /// <summary>
    /// 独自ログライン
    /// </summary>
    public class LogEntryLine : LogLine
    {
        // 初期化
        public LogEntryLine(GameObject gameObject) : base(gameObject) {}

        // 表示開始
        public override void Show(string message)
        {
            base.Show(message);
            // Hidden on every Show, because a recycled line may still carry the panel of an
            // earlier data entry.
            this.prefabRootObject.childDict["datapanel"].gameObject.SetActive(false);
        }

        // 表示開始
        public void ShowData(string category, string name)
        {
            Sprite categoryIcon = null;
            SearchMapData searchMapData = SearchMapData.instance;
            if (searchMapData != null)
            {
                categoryIcon = searchMapData.GetCategoryIcon(category);
            }

            this.prefabRootObject.childDict["datapanel"].gameObject.SetActive(true);

            // When no icon is found, the image keeps its previous sprite.
            if (categoryIcon != null)
            {
                this.prefabRootObject.GetComponentInChildren<UnityEngine.UI.Image>("img_categoryicon").sprite = categoryIcon;
            }

            this.prefabRootObject.GetComponentInChildren<UnityEngine.UI.Text>("text_dataname").text = name;
        }
    }
    
    protected override  LogLine InstantiateLogLine( GameObject instance )
    {
        return new LogEntryLine( instance );
    }

    public void AddDataMessage(string category, string name, string message)
    {
        // The cast holds because InstantiateLogLine above makes every pooled line a LogEntryLine.
        var line = (LogEntryLine)this.Add(message);

        // Must follow Add, because Add calls Show, which hides the panel this call turns back on.
        line.ShowData(category, name);
    }
}
