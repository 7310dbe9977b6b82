using System.Windows;
namespace DiversityImageInspector
{
    public partial class App : Application
    {
    }
}
