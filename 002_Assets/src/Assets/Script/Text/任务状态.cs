namespace Assets.Script.Text
{
    /// <summary>
    /// 服务器任务列表中任务的状态
    /// </summary>
    public enum 任务状态
    {
        进行中,
        已完成,
    }
}
