using System.Windows;

namespace PurpleMemoryCleaner
{
    public partial class App : Application
    {
    }
}
