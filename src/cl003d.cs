public class cl003d : Block
{
}
