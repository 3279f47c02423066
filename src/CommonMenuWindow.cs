// The common menu's windows are Windows: they share its modal stack, backdrop and transitions.
public class CommonMenuWindow : Window
{
}
