namespace RennoDor
{
    /// <summary>
    /// 窗体自适应（主面板只创建它）
    /// </summary>
    public class AutoSizeFormClass
    {
    }
}
