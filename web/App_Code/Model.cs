/*
 * Holds an IP string and a Path string as settable properties.
 */
namespace 配置Ini文件小工具
{
    class Model
    {
        public string IP { get; set; }

        public string Path { get; set; }
    }
}
