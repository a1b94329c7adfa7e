/*
 * What ReportDesign.ReportShow is asked to do with a layout.
 */
namespace DepoSevk
{
    public enum Action
    {
        Dizayn,
        Onizleme,
        Yazdir
    }
}
