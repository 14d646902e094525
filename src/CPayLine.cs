/*
 * Draws one slot payline as a polyline of sprite dots and LineRenderer segments. The line runs
 * from a left label point through each winning cell to a right label point, and COutLine frames
 * highlight the cells. Init builds every child object once and leaves them hidden; ShowLine,
 * HideLine, ShowOutLine and HideOutLines then toggle and reshape them. m_BasePositions keeps the
 * undisturbed point positions so HideOutLines can restore what ShowOutLine moved. Scatter lines
 * get only outlines, so the methods that touch dots or segments check m_IsScatter first.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CPayLine : MonoBehaviour {
	public float LeftLabelX = -1.86f;
	public float RighLabelX = 1.86f;
	
	public GameObject SegmentBase;
	public GameObject DotBase;
	public COutLine OutLineBase;
	public Image LabelImageBase;
	public Text LabelTextBase;
    [HideInInspector]
	public int m_Index;

	/// <summary>
	/// Depth steps per line; Init multiplies them by the inverse index so each line gets its own z
	/// band.
	/// </summary>
	private float DotOrder = 11f;
	private float SegmentOrder = 10f;
	private float LineOfsetFactor = 0.5f;

	/// <summary>
	/// Index 0 is the left label point, indices 1 to the cell count are the cells with LeftOffset
	/// applied, and the last index is the right label point.
	/// </summary>
	private Vector2[] m_BasePositions;
	private Color m_BaseColor;

	private GameObject[] m_Segments;
	private GameObject[] m_Dots;
	private COutLine[] m_OutLines;
	private Image[] m_LabelImages;
	private Text[] m_LabelTexts;

	private float m_DotOrder;
	private float m_SegmentOrder;
	private bool m_IsScatter;

	/// <summary>
	/// These are static, so changing them alters dot and segment widths for every line created
	/// afterwards.
	/// </summary>
	public static float LineWidthFactor = 1.1f;
	public static float BaseSegmentWidth = 0.05f;
	public static float BaseDotWidth = 0.31f;

    [HideInInspector]
    public Vector2[] Cells;

	public void Init(CSlotMachineBase _SlotMachine, int _Index, int _LinesCount, Color _Color, Vector2[] _Cells, bool _IsScatter, 
			float _LeftLabelX, float _RighLabelX, bool ShowIndicator = true, bool UseOffsetY = true)
	{	
		// Получаем координаты линии выигрыша для отображения точек и кнопок влево/вправо
		Cells = _Cells;

		// Устанавлием координаты кнопки выигрыша
		_LeftLabelX ++;
		// Labels are pulled one unit inward from the supplied edges, e.g. -2.86 becomes -1.86 and
		// 2.86 becomes 1.86.
		_RighLabelX --;

		LeftLabelX = _LeftLabelX;
		RighLabelX = _RighLabelX;

		m_Index = _Index;
		int InverseIndex = (_LinesCount - m_Index);

		// Чтобы не появлялось наложений из-за порядка отрисовки выигрышных ячеек предыдущей линии
		// делаем ордер точек и сегментов у каждой линии свой
		m_DotOrder = DotOrder * InverseIndex;
		// Example: with 20 lines, index 0 puts dots at z 220 and segments at z 200, while index 19
		// puts them at 11 and 10.
		m_SegmentOrder = SegmentOrder * InverseIndex;

		m_BaseColor = _Color;
		m_IsScatter = _IsScatter;

		gameObject.transform.position = new Vector3(0.0f, 0.0f, 0.0f);

		int CellsCount = _Cells.Length;
		int BaseLinePointsCount = 2;

		// Количество точек с учетом лева/право 
		int PointsCount = CellsCount + BaseLinePointsCount;
		// Example: 5 cells plus the two label points give 7 points joined by 6 segments.
		int SegmentsCount = PointsCount - 1;

		m_OutLines = new COutLine[CellsCount];

		// Scatter lines only create hidden outlines and return, so m_BasePositions, m_Dots and
		// m_Segments stay null for them.
		if (m_IsScatter)
		{
			for (int CellIndex = 0; CellIndex < CellsCount; CellIndex++)
			{
				Vector2 Position = _SlotMachine.CoordToPos(_Cells[CellIndex]);
	
				COutLine OutLine = Instantiate(OutLineBase);
				OutLine.Init(Position, _Color); // Инициализируем их на поле сразу
				OutLine.GetComponent<Transform>().SetParent(gameObject.transform);
				m_OutLines[CellIndex] = OutLine;
			}

			HideOutLines();
			return;
		}

		m_BasePositions = new Vector2[PointsCount]; 

		m_Dots = new GameObject[PointsCount];
		m_Segments = new GameObject[SegmentsCount];

		// The machine's vertical offset for the first cell's row moves the left label, and half of
		// it (LeftOffset) shifts every cell point, so the cells rise less than the label.
		float LeftOffsetY = _SlotMachine.GetLeftLabelPositionYOffset(Mathf.CeilToInt(_Cells[0].y));
		if (!UseOffsetY)
		{
			LeftOffsetY = 0;
		}

		// ОТрисовываем левые точки
		Vector2 LeftPostition = new Vector2(LeftLabelX, _SlotMachine.CoordToPos(_Cells[0]).y + LeftOffsetY);
		float LeftOffset = LeftOffsetY * LineOfsetFactor;
		m_BasePositions[0] = LeftPostition;
		m_Dots[0] = CreateDot(LeftPostition, 0.0f, _Color);
		// Segment 0 joins the left label to the first cell.
		m_Segments[0] = CreateSegment(LeftPostition.x, LeftPostition.y, _SlotMachine.CoordToPos(_Cells[0]).x,
										_SlotMachine.CoordToPos(_Cells[0]).y + LeftOffset, _Color);

		for (int CellIndex = 0; CellIndex < CellsCount; CellIndex++)
		{
			Vector2 Position = _SlotMachine.CoordToPos(_Cells[CellIndex]);

			COutLine OutLine = Instantiate(OutLineBase);
			OutLine.Init(Position, _Color); // Инициализируем их на поле сразу
			OutLine.GetComponent<Transform>().SetParent(gameObject.transform);
			m_OutLines[CellIndex] = OutLine;

            m_BasePositions[CellIndex + 1] = new Vector2(Position.x, Position.y + LeftOffset);
            m_Dots[CellIndex + 1] = CreateDot(Position, LeftOffset, _Color);

			// Segments between cells fill indices 1 to cell count minus 1; the last cell's
			// outgoing segment is made after the loop.
			if (CellIndex != CellsCount - 1)
			{
				Vector2 NextPosition = _SlotMachine.CoordToPos(_Cells[CellIndex + 1]);
 				m_Segments[CellIndex + 1] = CreateSegment(Position.x, Position.y + LeftOffset, NextPosition.x, NextPosition.y + LeftOffset, _Color);
			}
           
        } 
		// Отрисовываем правые точки
		float RightOffsetY = _SlotMachine.GetRightLabelPositionYOffset(Mathf.CeilToInt(_Cells[CellsCount - 1].y));
		Vector2 RightPostition = new Vector2(RighLabelX, _SlotMachine.CoordToPos(_Cells[CellsCount - 1]).y + RightOffsetY);

		m_BasePositions[PointsCount - 1] = RightPostition;
		m_Dots[PointsCount - 1] = CreateDot(RightPostition, 0.0f, _Color);
	    // The final segment starts at the last cell with LeftOffset but ends at the right label,
	    // which uses the unhalved right offset.
	    m_Segments[SegmentsCount - 1] = CreateSegment(_SlotMachine.CoordToPos(_Cells[CellsCount - 1]).x,
	    								_SlotMachine.CoordToPos(_Cells[CellsCount - 1]).y + LeftOffset, RightPostition.x, 
	    								RightPostition.y, _Color);

        if (ShowIndicator)
        {
			Debug.LogError("vector 2 before = " + LeftPostition.x);
			GameObject.Find("Canvas").GetComponent<Canvas>();
        }
        else
        {
			m_LabelImages = null;
			m_LabelTexts = null;
        }

		// Outlines are created active, so this hides them, and it also hides the dots and segments
		// until they are shown.
		HideOutLines();
	}

	/// <summary>
	/// Labels are always shown; dots and segments are shown only when _OnlyLabels is false.
	/// </summary>
	public void ShowLine(bool _OnlyLabels)
	{
		if (!_OnlyLabels)
		{
			SetLineVisible(true);
		}
		SetLabelVisible(true);
	}

	public void HideLine()
	{
		SetLineVisible(false);
		SetLabelVisible(false);
	}

	public void SetLabelBaseColor()
	{
		SetLabelColor(m_BaseColor);
	} 

	public void SetLabelDarkColor()
	{
		// Halves RGB and keeps alpha, e.g. (1, 0.6, 0.2) becomes (0.5, 0.3, 0.1).
		Color Dark = m_BaseColor;
		Dark.r = Dark.r / 2;
		Dark.g = Dark.g / 2;
		Dark.b = Dark.b / 2;

		SetLabelColor(Dark);
	}

	/// <summary>
	/// _Cells holds indices into this line's cells, and only the first one shows the score label.
	/// For cell index c, base point c+1 is the cell itself, so segment c ends and segment c+1
	/// starts at the outline border, and dot c+1 moves to the outgoing crossing point. Any
	/// exception, such as an index out of range, is logged and stops the loop, leaving earlier
	/// changes in place.
	/// </summary>
	public void ShowOutLine(int _ScoreValue, List<int> _Cells, bool ShowLines = true)
	{
		try
		{
			m_OutLines[_Cells[0]].ShowScoreLabel(_ScoreValue);
			
			for (int i = 0, l = _Cells.Count; i < l; i++)
			{		
				COutLine outLine = m_OutLines[_Cells[i]];

				if (!m_IsScatter)
				{
					Vector2 firstOutLinePoint = outLine.GetCrossingPoint(m_BasePositions[_Cells[i]], m_BasePositions[_Cells[i] + 1]);
					m_Segments[_Cells[i]].GetComponent<LineRenderer>().SetPosition(1, new Vector3(firstOutLinePoint.x, firstOutLinePoint.y, m_SegmentOrder));

					Vector2 secondOutLinePoint = outLine.GetCrossingPoint(m_BasePositions[_Cells[i] + 1], m_BasePositions[_Cells[i] + 2]);
					m_Dots[_Cells[i] + 1].gameObject.transform.position = new Vector3(secondOutLinePoint.x, secondOutLinePoint.y, m_DotOrder); 
					m_Segments[_Cells[i] + 1].GetComponent<LineRenderer>().SetPosition(0, new Vector3(secondOutLinePoint.x, secondOutLinePoint.y, m_SegmentOrder));
				}
				
				outLine.gameObject.SetActive(true);
			}

			if (ShowLines)
			{
				SetLineVisible(true);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Exception cpayline = " + e.Message);
		}
	}
	/// <summary>
	/// Puts every segment end and cell dot back on its base point, undoing ShowOutLine, then hides
	/// the outlines, score labels and line.
	/// </summary>
	public void HideOutLines()
	{
		for (int i = 0, l = m_OutLines.Length; i < l; i++)
		{
			if (!m_IsScatter)
			{
				Vector2 basePostition = m_BasePositions[i + 1];
				m_Segments[i].GetComponent<LineRenderer>().SetPosition(1, new Vector3(basePostition.x, basePostition.y, m_SegmentOrder));
				m_Dots[i + 1].gameObject.transform.position = new Vector3(basePostition.x, basePostition.y, m_DotOrder); 
				m_Segments[i + 1].GetComponent<LineRenderer>().SetPosition(0, new Vector3(basePostition.x, basePostition.y, m_SegmentOrder));
			}

			m_OutLines[i].gameObject.SetActive(false);
			m_OutLines[i].HideScoreLabel();
		}

		SetLineVisible(false);
	}

	/// <summary>
	/// Scatter lines have no segments or dots, hence the guard.
	/// </summary>
	private void SetLineVisible(bool _IsVisible)
	{ 
		if (!m_IsScatter)
		{
			for (int i = 0, l = m_Segments.Length; i < l; i++)
			{
				m_Segments[i].SetActive(_IsVisible);
			}
			for (int i = 0, l = m_Dots.Length; i < l; i++)
			{
				m_Dots[i].SetActive(_IsVisible);
			}
		}
	}

	private void SetLabelVisible(bool _IsVisible)
	{
		// Either label array may be null, so each is checked before use.
		if (m_IsScatter) return;
		if (m_LabelImages != null)
		{
			for (int i = 0, l = m_LabelImages.Length; i < l; i++)
			{
				m_LabelImages[i].gameObject.SetActive(_IsVisible);
			}
		}

		if (m_LabelTexts != null)
		{
			for (int i = 0, l = m_LabelTexts.Length; i < l; i++)
			{
				m_LabelTexts[i].gameObject.SetActive(_IsVisible);
			}
		}
	}

	private void SetLabelColor(Color _Color)
	{
		if (m_IsScatter) return;
		if (m_LabelImages != null)  
		{
			for (int i = 0, l = m_LabelImages.Length; i < l; i++)
			{
				m_LabelImages[i].color = _Color;
			}
		}
	}

	private GameObject CreateDot(Vector2 _Positon, float _OffsetY, Color _Color)
	{
		GameObject Retval = Instantiate(DotBase);

		// 0.31 × 1.1 gives a dot scale of 0.341, and z comes from this line's own dot order.
		float DotWidth = BaseDotWidth * LineWidthFactor;
		Retval.gameObject.GetComponent<SpriteRenderer>().color = _Color;
		Retval.gameObject.transform.localScale = new Vector3(DotWidth, DotWidth, 1 );
		Retval.gameObject.transform.position = new Vector3(_Positon.x, _Positon.y + _OffsetY, m_DotOrder);
		Retval.GetComponent<Transform>().SetParent(gameObject.transform);

		return Retval;
	}

	private GameObject CreateSegment(float _FirstPositonX, float _FirstPositonY, float _SecondPositonX, float _SecondPositonY, Color _Color)
	{
		GameObject Retval = Instantiate(SegmentBase);

		LineRenderer LineRenderer = Retval.GetComponent<LineRenderer>();

		// 0.05 × 1.1 gives a width of 0.055 at both ends.
		float SegmentWidth = BaseSegmentWidth * LineWidthFactor;
		LineRenderer.SetColors(_Color, _Color);
		LineRenderer.SetWidth(SegmentWidth, SegmentWidth);

		LineRenderer.SetPosition(0, new Vector3(_FirstPositonX, _FirstPositonY, m_SegmentOrder));
		LineRenderer.SetPosition(1, new Vector3(_SecondPositonX, _SecondPositonY, m_SegmentOrder));

		Retval.GetComponent<Transform>().SetParent(gameObject.transform);
		return Retval;
	}  

    public static Image CreateImage(Canvas _CurrentCanvas, Vector2 _Position, Color _Color, Image _ImageBase, bool isright = false)
	{	
        float ZOrder = 5f;

		Image Retval = Instantiate(_ImageBase);
		Retval.GetComponent<RectTransform>().SetParent(_CurrentCanvas.transform);

		Retval.color = _Color;
		Retval.transform.position = new Vector3(_Position.x, _Position.y, ZOrder);

        if (isright)
        {
		    // A zero-duration DOTween rotation turns the right-hand label 180 degrees at once.
		    Retval.transform.DORotate(new Vector3(0,0,180), 0);
        }

		// Parenting keeps the world scale, so the local scale is reset to 1 to match the canvas.
		Retval.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		

		return Retval;
	}
	  
	public static Text CreateText(Canvas _CurrentCanvas, Vector2 _Position, Color _Color, Text _TextBase, string _Text)
	{
		// Text uses z 6, one step above the z of 5 used for label images.
		float ZOrder = 6f;

		Text Retval = Instantiate(_TextBase);
		Retval.GetComponent<RectTransform>().SetParent(_CurrentCanvas.transform);

		Retval.transform.position = new Vector3(_Position.x, _Position.y, ZOrder);
		Retval.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		Retval.text = _Text;

		return Retval;
	}
}
