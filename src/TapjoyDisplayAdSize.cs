/// <summary>
/// Ad sizes whose Description attributes hold the width-by-height text, such as 320x50.
/// </summary>
public enum TapjoyDisplayAdSize : int {
    [System.ComponentModel.DescriptionAttribute("320x50")]
    SIZE_320X50 = 0,
    [System.ComponentModel.DescriptionAttribute("640x100")]
    SIZE_640X100 = 1,
    [System.ComponentModel.DescriptionAttribute("768x90")]
    SIZE_768X90 = 2,
}
