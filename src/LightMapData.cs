/*
 * Captures a renderer's lightmap index and scale-offset into a serializable struct through
 * GetInfo. It also declares an asset type that holds parallel arrays of indexes and scale-offsets.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class LightMapData : MonoBehaviour
{
	[System.Serializable]
	public struct RendererInfo
	{
		public Renderer renderer;
		public int lightmapIndex;
		public Vector4 lightmapOffsetScale;
	}
	[SerializeField]
	public RendererInfo m_RendererInfo;

	public void GetInfo () {
		m_RendererInfo.renderer = GetComponent<Renderer>();
		// With no Renderer on this object, the struct keeps its earlier index and offset, and
		// renderer becomes null.
		if (m_RendererInfo.renderer)
		{
			m_RendererInfo.lightmapIndex = m_RendererInfo.renderer.lightmapIndex;
			m_RendererInfo.lightmapOffsetScale = m_RendererInfo.renderer.lightmapScaleOffset;
		}
	}
}

[System.Serializable]
public class LightMapDataContainerObject : ScriptableObject
{
	public int[] lightmapIndexes;
	public Vector4[] lightmapOffsetScales;
}
