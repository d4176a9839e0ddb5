<h1>Demo header</h1>
