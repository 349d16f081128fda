/*
 * Fills the base camp menu's rate graph for world 1, stage 1: one fill for the accessible area
 * rate, and for each area an image fill and a percentage label. Values come from the menu's area
 * select scene, and the UI parts are looked up by name on every Update call.
 */
using System;
using UnityEngine;

public class TotalFixRateGraph
{
    BaseCampMainMenu mainMenu;

    public TotalFixRateGraph(BaseCampMainMenu mainMenu)
    {
        this.mainMenu = mainMenu;
    }

    public void Update()
    {
        int worldIndex = 1;
        int stage = 1;
        var areaFixRates = mainMenu.areaSelectScene.GetAreaFixRates(worldIndex, stage);
        var accessibleRate = mainMenu.areaSelectScene.GetAccessibleAreaRate(worldIndex, stage);
        var areaCount = (float)mainMenu.areaSelectScene.GetAreaCount(worldIndex, stage);

        // 到達済み
        mainMenu.GetComponentInChildren<UnityEngine.UI.Image>("img_bkareabuy").fillAmount = accessibleRate;

        for (var i = 0; i < areaFixRates.Length; i++)
        {
            var fixRate = areaFixRates[i];
            // Areas with a rate of zero use a different text color.
            var color = fixRate == 0f ? "3E4347FF" : "BFFFFFE6";

            // The fill divides the area's rate by the area count, so a rate of 0.5 among 4 areas
            // fills 0.125. Labels are numbered from 1 and show the undivided rate floored to a
            // whole percent, so 0.567 shows 56.
            mainMenu.GetComponentInChildren<UnityEngine.UI.Image>("img_fixrate" + (i + 1)).fillAmount = fixRate / areaCount;
            mainMenu.GetComponentInChildren<UnityEngine.UI.Text>("text_fixrate" + (i + 1)).text =
                                            string.Format("<color=#{0}>{1}<size=36>%</size></color>", color, Math.Floor(fixRate * 100f).ToString("F0"));
        }
    }
}
