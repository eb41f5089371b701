using Xunit;

//编译器和界面都使用静态状态, 测试依次运行
[assembly: CollectionBehavior(DisableTestParallelization = true)]
