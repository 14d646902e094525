/*
 * Draws a square outline of the given colour around one symbol position: four corner dots and four
 * line segments, each joining one corner to the next. The outline also carries a score badge on
 * the shared Canvas. GetCrossingPoint uses the dot positions as polygon corners to find where a
 * line from outside meets the outline. Init must run before any other method, because it creates
 * the dots and the score widgets that the other methods use.
 */
using UnityEngine;
using UnityEngine.UI;

public class COutLine : MonoBehaviour 
{
    public GameObject SegmentBase;
    public GameObject DotBase;
    public Image ScoreImageBase;
    public Text ScoreTextBase;

    public Vector2 ScoreLabelOffset = new Vector2(0, -0.1f);

    /// <summary>
    /// Full width and height of the outlined square; corners sit half of it (0.64) from the centre
    /// on each axis.
    /// </summary>
    private Vector2 SymbolSize = new Vector2(1.28F, 1.28f);

    private GameObject[] m_Segments;
    private GameObject[] m_Dots;

    /// <summary>
    /// Corners in order top-left, top-right, bottom-right, bottom-left; segment i joins corner i to
    /// corner i+1, wrapping to 0.
    /// </summary>
    private Vector2[] Directions = new Vector2[] { new Vector2(-1, 1), new Vector2(1, 1), new Vector2(1, -1), new Vector2(-1, -1) };
    private float ScoreImageHeight = 35.0f;
    private float ScoreTextHeight = 30.0f;
    private float ScoreWidthOffset = 20.0f;

    private Image m_ScoreImage;
    private Text m_ScoreText;

	public void Init(Vector2 _Position, Color _Color)
	{ 
		transform.position = _Position;

        int u32Directions = Directions.Length;
		m_Dots = new GameObject[u32Directions];
		m_Segments = new GameObject[u32Directions];
        for (int icnt = 0; icnt < u32Directions; icnt++)
		{ 			
            // Example at position (0,0): corner 0 is (-0.64, 0.64) and, through the modulo,
            // segment 3 runs from (-0.64, -0.64) back to corner 0.
            Vector2 FirstPoint = new Vector2(SymbolSize.x / 2 * Directions[ icnt ].x + _Position.x, SymbolSize.y / 2 * Directions[ icnt ].y + _Position.y);
            Vector2 SecondPoint = new Vector2(SymbolSize.x / 2 * Directions[ (icnt + 1) % u32Directions ].x + _Position.x, SymbolSize.y / 2 * Directions[ (icnt + 1) % u32Directions ].y + _Position.y);

            GameObject Dot = Instantiate(DotBase) as GameObject;

            float LineDotScale = CPayLine.BaseDotWidth * CPayLine.LineWidthFactor;
            Dot.gameObject.GetComponent<SpriteRenderer>().color = _Color;
			Dot.gameObject.transform.localScale = new Vector3(LineDotScale , LineDotScale , 1f);
            Dot.gameObject.transform.position = new Vector3(FirstPoint.x, FirstPoint.y, 6.0f);
            Dot.GetComponent<Transform>().SetParent(this.transform);
            m_Dots[ icnt ] = Dot;

            GameObject Segment = Instantiate(SegmentBase) as GameObject;
            LineRenderer lr = Segment.gameObject.GetComponent<LineRenderer>();
            float LineSegmentScale = CPayLine.BaseSegmentWidth * CPayLine.LineWidthFactor;
            lr.SetColors(_Color, _Color);
            lr.SetWidth(LineSegmentScale, LineSegmentScale);
            // Dots sit at z 6 and segment ends at z 5 and 4.
            lr.SetPosition(0, new Vector3(FirstPoint.x, FirstPoint.y, 5.0f));
            lr.SetPosition(1, new Vector3(SecondPoint.x, SecondPoint.y, 4.0f));
            Segment.GetComponent<Transform>().SetParent(this.transform);
            m_Segments[ icnt ] = Segment;
		}    

        Canvas mainCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();

        // The badge is anchored at the top-left corner shifted by ScoreLabelOffset, by default 0.1
        // units lower.
        Vector2 ScorePoint = new Vector2(SymbolSize.x / 2 * Directions[0].x + _Position.x + ScoreLabelOffset.x, SymbolSize.y / 2 * Directions[0].y + _Position.y + ScoreLabelOffset.y);       
        m_ScoreImage = CPayLine.CreateImage(mainCanvas, ScorePoint, _Color, ScoreImageBase, false);
        m_ScoreText = CPayLine.CreateText(mainCanvas, ScorePoint, _Color, ScoreTextBase, "0");

        HideScoreLabel();
	}

    /// <summary>
    /// Tests the segment FirstPoint-SecondPoint against each outline edge in corner order and
    /// returns the first hit; Vector2.zero is the no-crossing result.
    /// </summary>
    public Vector2 GetCrossingPoint(Vector2 FirstPoint, Vector2 SecondPoint)
    { 
        int iDotsLength = m_Dots.Length;
        for (int icnt = 0; icnt < iDotsLength; icnt ++)
        { 
            Vector2 FirstOutlinePoint = m_Dots[ icnt ].transform.position;
            Vector2 SecondOutlinePoint = m_Dots[ (icnt + 1) % iDotsLength ].transform.position;

            Vector2 res = CheckCrossing(FirstPoint, SecondPoint, FirstOutlinePoint, SecondOutlinePoint);
            if (res != Vector2.zero)
                return res;
        }
        return Vector2.zero;
    }

    public void ShowScoreLabel(int _ScoreValue)
    {
        m_ScoreText.text = _ScoreValue.ToString();
        // The badge width follows the text's preferred width plus 20, so longer numbers get a
        // wider background.
        float PreferredWidth = m_ScoreText.preferredWidth + ScoreWidthOffset;
        m_ScoreImage.rectTransform.sizeDelta = new Vector2(PreferredWidth, ScoreImageHeight);
        m_ScoreText.rectTransform.sizeDelta = new Vector2(PreferredWidth , ScoreTextHeight);
        // A score of 0 hides the badge, but its text is still updated.
        m_ScoreImage.gameObject.SetActive(_ScoreValue != 0);
        m_ScoreText.gameObject.SetActive(_ScoreValue != 0);
    }

    public void HideScoreLabel()
    {
        m_ScoreImage.gameObject.SetActive(false);
        m_ScoreText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Intersects segment p1-p2 with an axis-aligned edge p3-p4 by interpolating along p1-p2.
    /// Example: p1 (-2,0), p2 (2,0) and vertical edge x=0.64 from y 0.64 to -0.64 give y=0, inside
    /// both ranges, so the result is (0.64, 0). The edge coordinate must lie strictly between the
    /// segment's ends.
    /// </summary>
    private Vector2 CheckCrossing(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        if (p3.x == p4.x && p3.x < Mathf.Max(p1.x, p2.x) && p3.x > Mathf.Min(p1.x, p2.x) && p2.x != p1.x)
        {
            float result = p1.y + (p2.y - p1.y) * (p3.x - p1.x) / (p2.x - p1.x);
            bool bRes = (result > Mathf.Max(p3.y, p4.y) || result < Mathf.Min(p3.y, p4.y) || result > Mathf.Max(p1.y, p2.y) || result < Mathf.Min(p1.y, p2.y));
            if (!bRes)
            {
                return new Vector2(p3.x, result);
            }
        }
        else if (p3.y < Mathf.Max(p1.y, p2.y) && p3.y > Mathf.Min(p1.y, p2.y) && p2.y != p1.y)
        {
            float result = p1.x + (p2.x - p1.x) * (p3.y - p1.y) / (p2.y - p1.y);

            bool bRes = (result > Mathf.Max(p3.x, p4.x) || result < Mathf.Min(p3.x, p4.x) || result > Mathf.Max(p1.x, p2.x) || result < Mathf.Min(p1.x, p2.x));
            if (!bRes)
            {
                return new Vector2(result, p3.y);
            }
        }
        return Vector2.zero;
    }
    
}
