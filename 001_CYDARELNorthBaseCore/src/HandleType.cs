namespace CYDAREL.North.BaseCore
{
    /// <summary>
    /// 主题处理类型
    /// </summary>
    public enum HandleType
    {
        //数据改变
        DataChanged = 0,
        //状态改变
        StatusChanged = 1,
        //数据和状态改变
        DataAndStatusChanged = 2
    }
}
