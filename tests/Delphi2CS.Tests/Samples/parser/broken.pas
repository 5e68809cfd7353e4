unit Broken;

interface

procedure Foo;

implementation

procedure Foo;
begin
  x := := 1;
end;

end.
