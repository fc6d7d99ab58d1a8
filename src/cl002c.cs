public class cl002c : Block
{
}
