namespace FenbeTec
{
    /// <summary>
    /// 最近音樂，與最近檔案相同的分組
    /// </summary>
    public class RecentMusicViewModel : FenbeTec.ViewModels.RecentFileViewModel
    {
    }
}
