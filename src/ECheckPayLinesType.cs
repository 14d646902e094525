/// <summary>
/// The direction in which pay lines are checked, from the left or from the right.
/// </summary>
public enum ECheckPayLinesType
{
	CPT_LeftToRight	=	0,
	CPT_RightToLeft =	1
};
