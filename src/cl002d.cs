public class cl002d : Block
{
}
