unit unclosed;

interface

implementation

{ never closed
end.
