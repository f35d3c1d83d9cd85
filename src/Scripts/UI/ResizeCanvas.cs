/*
 * Records each listed canvas's rect size and scaler reference resolution at startup, then every
 * frame writes the saved reference resolution back onto its CanvasScaler, so any change made to it
 * elsewhere lasts at most until the next Update.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using GameSystem.Asset;
using GameSystem.Text;



namespace Game.Common
{	
 	/// <summary>
 	/// UIコンポーネントを画面サイズに合わせて拡大・圧縮するコンポーネント。
 	/// 今のところ、UIRawImageで描画されるもの向けの処理
 	/// </summary>
 	public class ResizeCanvas : MonoBehaviour
	{
    	//サイズを変更する対象
    	[System.Serializable]
    	public class CanvasParams 
    		{
            	public Canvas m_Canvas;
            	public RectTransform m_CanvasRectTrans;
            	public CanvasScaler m_CanvasScaler;

            	public Vector2 m_StockSize;
            	public Vector2 m_ScalerBase;
        	}

    	[SerializeField]
    	private List<CanvasParams> m_Canvass = new List<CanvasParams>();

    	void Awake()
    	{
    	    foreach (var cc in m_Canvass)
    	    {
    	        cc.m_StockSize = cc.m_CanvasRectTrans.sizeDelta;
    	        cc.m_ScalerBase = cc.m_CanvasScaler.referenceResolution;
    	    }

    	}


    	void Start()
    	{
    	    foreach (var cc in m_Canvass)
    	    {
    	        // Read again in Start so the value kept is the one left after the scene's Awake
    	        // calls have run, not the one seen in this component's own Awake.
    	        cc.m_ScalerBase = cc.m_CanvasScaler.referenceResolution;
    	    }

    	}



    	void Update()
    	{
    	    foreach (var cc in m_Canvass)
    	    {
    	        cc.m_CanvasScaler.referenceResolution = cc.m_ScalerBase;
    	    }
    	}
	}
}
