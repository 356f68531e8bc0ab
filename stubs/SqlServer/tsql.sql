-- Stand-in for Microsoft SQL Server (not the real thing): the few T-SQL functions and the text "+"
-- operator that the project's SQL text uses, made on PostgreSQL. Safe to run more than once.
-- The start script loads it after the schema.

-- ISNULL(a, b): anycompatible so that e.g. isnull(varchar_expr, text_expr) or isnull(int, numeric) resolve.
create or replace function isnull(anycompatible, anycompatible) returns anycompatible
  language sql immutable as $$ select coalesce($1, $2) $$;

create or replace function getdate() returns timestamp
  language sql stable as $$ select localtimestamp(3) $$;

-- STUFF(s, start, length, insert)
create or replace function stuff(text, integer, integer, text) returns text
  language sql immutable as $$
  select case when $1 is null or $2 < 1 or $2 > length($1) + 1 or $3 < 0 then null
              else overlay($1 placing coalesce($4, '') from $2 for $3) end $$;

-- string + string (varchar and char operands reach it through their implicit cast to text)
create or replace function tsql_text_plus(text, text) returns text
  language sql immutable as $$ select $1 || $2 $$;

do $$ begin
  if not exists (select 1 from pg_operator where oprname = '+' and oprleft = 'text'::regtype and oprright = 'text'::regtype) then
    create operator + (leftarg = text, rightarg = text, function = tsql_text_plus);
  end if;
end $$;
