// Stand-in for NGUI's BetterList<T> (NGUI asset). The game only names it as a parameter type
// (DecoFontMgr.ApplyOffset).
public class BetterList<T>
{
}
