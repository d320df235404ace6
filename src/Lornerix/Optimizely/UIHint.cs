/*
 * Holds the editor hint strings used by the EditorHint attributes; MFSvgSelector's value is
 * spelled MFSVGSelector.
 */
namespace Lornerix.Optimizely;

public class UIHint
{
    public const string MFSelector = "MFSelector";
    public const string MFImageSelector = "MFImageSelector";
    public const string MFVideoSelector = "MFVideoSelector";
    public const string MFSvgSelector = "MFSVGSelector";
}
