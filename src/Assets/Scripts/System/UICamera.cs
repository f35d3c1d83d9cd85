/*
 * Converts positions between a view camera, which may render into part of the screen, and screen
 * or UI space. It also computes scale and offset values for fitting a 640x1136 layout to other
 * aspect ratios. The view size helpers undo the camera's viewport fraction to get a full-screen
 * size, and most conversions combine that size with Screen dimensions to rescale coordinates. The
 * UI camera is read only by the 4:3 check.
 */
using UnityEngine;

public class UICamera : MonoBehaviour
{
	//	見えているカメラと、UI用のカメラ。
	[SerializeField]
	private Camera m_ViewCamera;
	[SerializeField]
	private Camera m_UICamera;
	//	カメラ位置の下駄をはかせるためのもの
	private Vector3		m_StockPositon;

	public Rect GetViewRect()
	{
		Rect	rect = m_ViewCamera.rect;
		return rect;
	}

	/// <summary>
	/// ビュー幅取得
	/// </summary>
	/// <returns></returns>
	public float GetViewWidth()
	{
		Rect	rect = m_ViewCamera.rect;
		// pixelWidth covers only the viewport, so dividing it by rect.width gives the full width,
		// rounded to the nearest pixel. Example: 540 / 0.75 = 720.
		float width = Mathf.Floor(m_ViewCamera.pixelWidth * (1.0f / rect.width) + 0.5f);
		return width;
	}

	/// <summary>
	/// ビュー高さ取得
	/// </summary>
	/// <returns></returns>
	public float GetViewHeight()
	{
		Rect	rect = m_ViewCamera.rect;
		//	Viewの長さを補正づく（見えている領域の計算をおこなう）
		float height = Mathf.Floor ( m_ViewCamera.pixelHeight * ( 1.0f / rect.height ) + 0.5f );
		return height;
	}

	public Vector3 GetNowScreemCameraPos()
	{
		return m_ViewCamera.transform.position;
	}

	/// <summary>
	/// シーンオブジェクトの位置をスクリーン座標に切り替え
	/// </summary>
	/// <param name="inpos"></param>
	/// <returns></returns>
	public Vector3 CalcSceneScreenPosition( Vector3 inpos )
	{
		var	scrpos = m_ViewCamera.WorldToScreenPoint(inpos);
		return scrpos;
	}

	/// <summary>
	/// viewの距離を uiの調整値に切り替える
	/// </summary>
	/// <param name="inpos"></param>
	/// <returns></returns>
	public Vector3 CalcViewtoUIPosition(Vector3 inpos , bool convert = false )
	{

		var set = Vector3.one;
		// The scale factor is screen size over full view size, and it is 1 when the two match.
		set.x = Screen.width / GetViewWidth();
		set.y = Screen.height / GetViewHeight();

		var	scrpos = m_ViewCamera.WorldToScreenPoint(inpos);

		Vector3 outpos;

		outpos = scrpos;
		// When convert is false, the position is mirrored from the far corner as view size minus
		// screen position. Example: view 720x1280 and point (100,200) give (620,1080) before
		// scaling.
		if (convert == false)
		{
			Vector3 vec0 = new Vector3(GetViewWidth(),GetViewHeight(),0);
			outpos = vec0 - scrpos;

		}
		outpos.x*= set.x;
		outpos.y*= set.y;
		return outpos;
	}

	/// <summary>
	/// カメラのpositionを無効化する
	/// </summary>
	private void		Stock_ViewCameraposition()
	{

		var	pos = m_ViewCamera.transform.position;
		// Stock saves the position and zeroes x and y while keeping z, and Restore puts the saved
		// position back. Calling Restore before any Stock moves the camera to Vector3.zero.
		m_StockPositon = pos;
		pos.x = pos.y = 0.0f;
		m_ViewCamera.transform.position = pos;
	}

	/// <summary>
	/// カメラのpositionを有効化する
	/// </summary>
	private void		Restore_ViewCameraposition()
	{
		m_ViewCamera.transform.position = m_StockPositon;
	}
	/// <summary>
	/// シーンオブジェクトの位置をワールド座標に切り替え
	/// </summary>
	/// <param name="inpos"></param>
	/// <returns></returns>
	public Vector3	CalcSceneWorldPosition( Vector3 inpos )
	{
		//
		//	カメラはずらしていない前提で
		//	ワールド座標に変換する。
		//
		var	worlpos = m_ViewCamera.ScreenToWorldPoint(inpos);
		return worlpos;
	}

	/// <summary>
	/// 縦横比を求める
	/// </summary>
	/// <param name="height"></param>
	/// <param name="width"></param>
	/// <returns></returns>
	private float		CheckRatio(float height ,float width )
	{
		float	ratio;
		
		// 640x1136 is treated as exactly 16/9, although 1136/640 is 1.775, so that resolution
		// compares equal to other 16:9 sizes.
		if (width == 640 && height == 1136 )
		{
			ratio = 16.0f / 9.0f;
		}
		else
		{
			ratio = height / width;
		}
		return ratio;
	}

	/// <summary>
	/// そもそも4x3を切り替えるためには、ここの計算をおこなう。
	/// 
	/// </summary>
	/// <returns></returns>
	public bool		Check4x3Ratio()
	{
		bool	result = false;

		float	uiwidth = (float)m_UICamera.pixelWidth;
		float	uiheight = (float)m_UICamera.pixelHeight;
		float	viewwidth = GetViewWidth();
		float	viewheight = GetViewHeight();

		float	syrce1 = CheckRatio ( uiheight , uiwidth );
		float	syrce2 = CheckRatio ( viewheight , viewwidth );

		//
		//	端末がすでに4:3なら起動せず
		//	さもなくば
		//	ビューカメラのアスペクト比がUIのアスペクト比以下の場合は起動しない。
		//

		if ( syrce2 <= syrce1 )
			result = false;
		else
			result = true;

		return result;

	}

	/// <summary>
	/// 計算処理
	/// </summary>
	/// <returns></returns>
	public float	Check16x9RatioScale(out float offset)
	{
		offset = 0.0f;

		float	newscale = 1.0f;

		float	uiwidth = (float)Screen.width;
		float	uiheight = (float)Screen.height;

		float	syrce1 = CheckRatio ( uiheight , uiwidth );
		float	syrce2 = CheckRatio ( 1136.0f , 640.0f );

		// Example for a 1080x2160 screen: fix = 1.778 / 2.0 = 0.889, height = 2160 - 1920 = 240,
		// offset = -120, rate = 1136 * 1.6875 = 1917, scale ≈ 1.127.
		float	fix = syrce2 / syrce1;

		float	height = uiheight - ( uiheight * fix );
		float	rate = 1136.0f * (Screen.width / 640.0f );

		newscale = Screen.height / rate;
		offset = -height * 0.5f;
		return	newscale;

	}

	/// <summary>
	/// 4:3用の処理
	/// </summary>
	/// <param name="offset"></param>
	/// <returns></returns>
	public float	Check4x3RatioScale(out float offset)
	{
		offset = 0.0f;

		float	newscale = 1.0f;

		// The offset is always 1136 - 852 = 284, whatever the screen. The scale uses the same
		// formula as the 16:9 case.
		float height = 1136.0f / 4 * 3;
		
		offset = 1136.0f - height;

		float	rate = 1136.0f * (Screen.width / 640.0f );


		newscale = Screen.height / rate;

		return	newscale;
	}
	/// <summary>
	/// 斜辺の長さを求める
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <returns></returns>
	public float		CalcObliqueSide(float x , float y )
	{
		// Example: 3 and 4 give 5.
		float	length = Mathf.Sqrt( Mathf.Pow( x , 2.0f ) + Mathf.Pow(  y , 2.0f ) );

		return length;
	}

	/// <summary>
	/// オブジェクトの位置をワールドからスクリーン座標に切り替える
	/// </summary>
	/// <param name="inpos"></param>
	/// <returns></returns>
	public Vector3	CalcWorldtoScr(Vector3 inpos)
	{
		var	value = m_ViewCamera.WorldToScreenPoint(inpos);
		return value;
	}

	/// <summary>
	/// オフセットを加えたスクリーン座標をワールド座標に変換する
	/// </summary>
	/// <param name="inpos"></param>
	/// <param name="offsetpos"></param>
	/// <returns></returns>
	public Vector3	CalcSceneWorldPositionRenderType(Vector3 inpos , Vector3 offsetpos)
	{
		Vector3		modifier = Vector3.zero;
		
		modifier = m_ViewCamera.ScreenToWorldPoint(inpos + offsetpos);

		return modifier;
	}


	/// <summary>
	/// オフセットを加えたスクリーン座標をワールド座標に変換する
	/// </summary>
	/// <param name="inpos"></param>
	/// <param name="offsetpos"></param>
	/// <returns></returns>
	public Vector3	CalcSceneWorldPositionRenderTypeDeco(Vector3 inpos , Vector3 offsetpos)
	{
		// Gives the same result as CalcSceneWorldPositionRenderType.
		return CalcSceneWorldPositionRenderType(inpos , offsetpos);
		
	}

	/// <summary>
	/// UI上の位置をビューで補正したUI上の位置に変換する
	/// </summary>
	/// <param name="inpos"></param>
	/// <returns></returns>
	public Vector3	CalcSceneUItoUIPositionRenderType(Vector3 inpos)
	{
		// Scales the point into view space, centers y on half the view height scaled by
		// rect.width, moves it through world space shifted by view height times rect.x, then
		// scales it back to screen size.
		Rect rect = m_ViewCamera.rect;

		int sc = Screen.height;

		var set = Vector3.one;
		set.x = GetViewWidth() / Screen.width;
		set.y = GetViewHeight() / Screen.height;

		// sc / 2 is integer division, so a height of 1921 gives 960.
		float	minusy = inpos.y - sc / 2;
		minusy *= set.y * rect.width;


		inpos.x*=set.x;
		
		inpos.y = GetViewHeight() / 2.0f + minusy;
		Vector3 inpos2 = m_ViewCamera.ScreenToWorldPoint(inpos);
		
		inpos2.y += GetViewHeight() * rect.x;
		var	retpos = m_ViewCamera.WorldToScreenPoint(inpos2);
		


		set = Vector3.one;
		set.x = Screen.width / GetViewWidth();
		set.y = Screen.height / GetViewHeight();
		inpos2 = retpos;
		inpos2.x*=set.x;
		inpos2.y*=set.y;
		
		return inpos2;

	}


	/// <summary>
	///	補正を行った位置を返す。
	/// </summary>
	/// <param name="inpos"></param>
	/// <returns></returns>
	public Vector3	CalcScreenAdjust(Vector3 inpos)
	{
		// Does the same first rescaling as the method above, without the round trip through world
		// space. Example: view equal to screen and rect.width 1 leave (100,1000) unchanged.
		float width = m_ViewCamera.rect.width;

		int sc = Screen.height;

		Vector3 set = Vector3.one;
		set.x = GetViewWidth() / Screen.width;
		set.y = GetViewHeight() / Screen.height;

		float	minusy = inpos.y - sc / 2;
		minusy *= set.y * width;


		inpos.x*=set.x;
		inpos.y = GetViewHeight() / 2.0f + minusy;

		return inpos;
	}
}
