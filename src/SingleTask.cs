public delegate void SingleTask();
