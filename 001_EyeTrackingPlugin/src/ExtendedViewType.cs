/// <summary>
/// Extended view modes; Direct is 0 here, whereas HeadViewType begins with None.
/// </summary>
public enum ExtendedViewType
{
    Direct,
    Dynamic,
    None
}
