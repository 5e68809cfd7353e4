unit Unknown;

interface

var
  Count: Integer;
  Thing: TMissingThing;

implementation

end.
