/*
 * Builds no geometry: OnPopulateMesh lets the base fill the vertex helper, then clears it.
 */
namespace UnityEngine.UI
{
	// 描画はせずにレイキャストだけ受け取るグラフィック
	public class GraphicCast : Graphic
	{
		protected override void OnPopulateMesh( VertexHelper vh )
		{
			base.OnPopulateMesh( vh );
			vh.Clear();
		}
	}
}
